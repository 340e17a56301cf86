/*
 * Holds a note's text for a target, with the author, student case, optional site and location,
 * timestamps and a deletion flag.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class TargetNoteModel
    {
        public Guid TargetNoteId { get; set; }
        public Guid TargetId { get; set; }
        public Guid PortalUserId { get; set; }
        public String Text { get; set; }
        /// <summary>
        /// This is a plain auto-property: unlike the data models, a Local value is not converted to
        /// UTC.
        /// </summary>
        public DateTime TimeStampUtc { get; set; }
        public double TimeStampOffset { get; set; }
        public DateTime DateLastUpdated { get; set; }
        public bool IsDeleted { get; set; }
        public Guid? SiteId { get; set; }
        public Guid StudentCaseId { get; set; }
        public Guid? LocationId { get; set; }

        public TargetNoteModel()
        {
        }
    }
}
