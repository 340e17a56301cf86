/*
 * Realm-stored record of one tracked behavior for a student case, with its definition, status
 * flags and sort order, plus a running frequency count and optional duration start and stop times.
 * The Guid constructor fills the string keys. The count changes only through the two frequency
 * methods, and decrementing refuses to go below zero.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    public class Behavior : RealmObject
    {
        public Behavior(Guid id, Guid studentCaseId, string name, int dataType, string definition,
            bool isDeleted, bool archived, int? frequencySortOrder)
        {
            // Guids are kept in their string form because the primary key and case link are string
            // properties.
            Id = id.ToString();
            StudentCaseId = studentCaseId.ToString();
            Name = name;
            DataType = dataType;
            Definition = definition;
            IsDeleted = isDeleted;
            Archived = archived;
            FrequencySortOrder = frequencySortOrder;
        }

        /// <summary>
        /// Realm needs a parameterless constructor to create objects when it reads them.
        /// </summary>
        public Behavior() { }

        [PrimaryKey]
        public string Id { get; set; }

        public Student Student { get; set; }

        public string StudentCaseId { get; set; }

        public string Name { get; set; }

        public int DataType { get; set; }

        public string Definition { get; set; }

        public bool IsDeleted { get; set; }

        public bool Archived { get; set; }

        public int? FrequencySortOrder { get; set; }

        /// <summary>
        /// The constructor leaves this unset, so a new behavior starts at 0.
        /// </summary>
        public int FrequencyCount { get; set; }

        public DateTimeOffset? DurationStartTime { get; set; }

        public DateTimeOffset? DurationStopTime { get; set; }

        /// <summary>
        /// On a managed object, Realm only allows this change inside a write transaction.
        /// </summary>
        public void IncrementFrequency()
        {
            FrequencyCount++;
        }

        public void DecrementFrequency()
        {
            // The guard keeps the count non-negative: from 1 a call leaves 0, and the next call
            // throws without changing it.
            if (FrequencyCount == 0)
            {
                throw new InvalidOperationException("Can not decrease into the negatives");
            }
            FrequencyCount--;
        }
    }
}
