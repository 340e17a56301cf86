/*
 * Stores a prompt code as a SQLite row keyed by PromptCodeId, with label, abbreviation, sort order
 * and flags for the program types it applies to. The case and organization ids are both nullable,
 * and ToString returns the label for display.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class PromptCode : Entity<PromptCode>
    {
        [PrimaryKey]
        public virtual Guid PromptCodeId { get; set; }

        /// <summary>
        /// Both scope ids are nullable and indexed, so a code may carry a case id, an organization
        /// id, either or neither.
        /// </summary>
        [Indexed]
        public virtual Guid? StudentCaseId { get; set; }
        
        [Indexed]
        public virtual Guid? OrganizationId { get; set; }
        public virtual int SortOrder { get; set; }
        public virtual bool Independent { get; set; }

        [Indexed]
        public virtual bool IsDeleted { get; set; }

        public virtual string Label { get; set; }
        public virtual string Abbreviation { get; set; }
        public virtual bool DTT { get; set; }
        public virtual bool Toileting { get; set; }
        public virtual bool TaskAnalysis { get; set; }
        public virtual bool Baseline { get; set; }
        public virtual bool Maintenance { get; set; }

        public override string ToString()
        {
            // Returns the raw Label, which is null when none is set.
            return Label;
        }

        /// <summary>
        /// This is used in the program scheduled prompts. Illustrates the personalized and custom sort order
        /// for each prompt code.
        /// </summary>
        [Indexed]
        public virtual int? Position { get; set; }
    }
}
