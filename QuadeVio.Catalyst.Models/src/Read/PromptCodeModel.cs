/*
 * Plain data for a labelled prompt code of an organization, with an abbreviation and independent
 * boolean flags. StudentCaseId and Position may be null, while SortOrder always has a value.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class PromptCodeModel
    {
        public Guid PromptCodeId { get; set; }
        public Guid OrganizationId { get; set; }
        public Guid? StudentCaseId { get; set; }
        public int SortOrder { get; set; }
        public int? Position { get; set; }
        public string Label { get; set; }
        public string Abbreviation { get; set; }
        public bool Independent { get; set; }
        public bool DTT { get; set; }
        public bool Toileting { get; set; }
        public bool TaskAnalysis { get; set; }
        public bool Baseline { get; set; }
        public bool Maintenance { get; set; }
        public bool IsDeleted { get; set; }
    }
}
