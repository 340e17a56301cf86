/*
 * Realm-stored consequence that belongs to a student case and has a name, a definition and status
 * flags. Selected is the only property not stored with it.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    public class Consequence : RealmObject
    {
        public Consequence(Guid id, Guid studentCaseId, string name, string definition, bool isDeleted, bool archived)
        {
            // Both Guids are kept as strings to match the string key properties.
            Id = id.ToString();
            StudentCaseId = studentCaseId.ToString();
            Name = name;
            Definition = definition;
            IsDeleted = isDeleted;
            Archived = archived;
        }

        public Consequence() { }

        [PrimaryKey]
        public string Id { get; set; }

        public string StudentCaseId { get; set; }

        public Student Student { get; set; }

        public string Name { get; set; }

        public string Definition { get; set; }

        [Indexed]
        public bool IsDeleted { get; set; }

        public bool Archived { get; set; }

        /// <summary>
        /// Ignored keeps this value out of the Realm file, so it is not saved and a newly read
        /// object has false.
        /// </summary>
        [Ignored]
        public bool Selected { get; set; }
    }
}
