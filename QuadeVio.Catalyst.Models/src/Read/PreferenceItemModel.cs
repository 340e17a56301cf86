/*
 * Plain data for a named item tied to both a preference and a student case, with update time and
 * deleted flag.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class PreferenceItemModel
    {
        public Guid PreferenceItemId { get; set; }
        public Guid PreferenceId { get; set; }
        public Guid StudentCaseId { get; set; }
        public string Name { get; set; }
        public DateTime DateLastUpdated { get; set; }
        public bool IsDeleted { get; set; }
    }
}
