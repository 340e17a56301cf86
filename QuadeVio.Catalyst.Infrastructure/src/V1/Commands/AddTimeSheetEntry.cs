/*
 * Command for a timesheet entry on a student case: the portal user, an optional current session,
 * start and end times, text, an image as Base64 text and a location. The constructor shifts both
 * times by the offset before storing them, and also keeps the offset itself.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class AddTimeSheetEntry : BaseCommand, ICommand
    {
        public Guid StudentCaseId { get; set; }
        public Guid PortalUserId { get; set; }
        public Guid? CurrentSessionId { get; set; }
        public DateTime StartTimeUtc { get; set; }
        public DateTime EndTimeUtc { get; set; }
        public string Text { get; set; }
        public string ImageAsBase64String { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double TimeStampOffset { get; set; }

        public AddTimeSheetEntry(Guid studentCaseId, Guid portalUserId, Guid? currentSessionId, DateTime startTimeUtc, DateTime endTimeUtc, string text, string imageAsBase64String, double latitude, double longitude, double timeStampOffset)
        {
            StudentCaseId = studentCaseId;
            PortalUserId = portalUserId;
            CurrentSessionId = currentSessionId;
            // Subtracts the offset in minutes, then marks the result as UTC without moving it
            // further. For example, a start of 10:00 with an offset of 120 becomes 08:00 Utc, and
            // with an offset of -300 it becomes 15:00 Utc.
            StartTimeUtc = DateTime.SpecifyKind(startTimeUtc.AddMinutes(-timeStampOffset), DateTimeKind.Utc);
            EndTimeUtc = DateTime.SpecifyKind(endTimeUtc.AddMinutes(-timeStampOffset), DateTimeKind.Utc);
            Text = text;
            ImageAsBase64String = imageAsBase64String;
            Latitude = latitude;
            Longitude = longitude;
            TimeStampOffset = timeStampOffset;
        }

        public void Validate()
        {
        }
    }

}
