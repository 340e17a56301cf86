/*
 * Holds a location record stored in Realm under a string key. The Guid constructor converts the
 * ids to their string form, and the parameterless constructor lets Realm build instances when it
 * reads them.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    public class Location : RealmObject
	{
		public Location(Guid id, Guid studentCaseId, string name, string defintion, bool isDeleted, bool archived)
		{
			Id = id.ToString();
			StudentCaseId = studentCaseId.ToString();
			Name = name; 
			Definition = defintion;
			IsDeleted = isDeleted;
			Archived = archived;
        }

        public Location()
		{
		}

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
		/// Selected is kept only in memory and is not written to the database.
		/// </summary>
		[Ignored]
		public bool Selected { get; set; }
	}
}
