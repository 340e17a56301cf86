/*
 * Stores an antecedent defined for a student case as a SQLite row keyed by Id, with soft-delete
 * and archive flags.
 */
using QuadeVio.Catalyst.Domain.Interfaces;
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class Antecedent : Entity<Antecedent>, IBehaviorEventItem
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public Guid StudentCaseId { get; set; }

        public string Name { get; set; }

        [MaxLength(2000)]
        public string Definition { get; set; }

        [Indexed]
        public bool IsDeleted { get; set; }

        public bool Archived { get; set; }

        /// <summary>
        /// Ignored by SQLite, so selection exists only in memory and is lost when the row is
        /// reloaded.
        /// </summary>
        [Ignore]
        public bool Selected { get; set; }
    }
}
