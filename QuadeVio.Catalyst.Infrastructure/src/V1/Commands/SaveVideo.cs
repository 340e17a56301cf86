/*
 * Describes a video file with text, description, case and user, stamped with the current UTC time
 * and an offset supplied by the caller.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class SaveVideo : BaseCommand, ICommand
    {
        public Guid FileId { get; private set; }
        public string Text { get; private set; }
        public string Description { get; private set; }
        public Guid StudentCaseId { get; private set; }
        public Guid PortalUserId { get; private set; }
        /// <summary>
        /// Unlike the other properties, this one has a public setter, so the clock time taken at
        /// construction can be overwritten.
        /// </summary>
        public DateTime TimeStampUtc { get; set; }
        public double TimeStampOffset { get; private set; }

        public SaveVideo(Guid fileId, string text, string description, Guid studentCaseId, Guid portalUserId, double timestampOffset)
        {
            FileId = fileId;
            Text = text;
            Description = description;
            StudentCaseId = studentCaseId;
            PortalUserId = portalUserId;
            TimeStampUtc = DateTime.UtcNow;
            TimeStampOffset = timestampOffset;
        }

        /// <summary>
        /// Performs no checks, so empty ids or null text pass.
        /// </summary>
        public void Validate()
        {
        }
    }
}
