/*
 * Describes one behavior event for a student case, with optional measures and notes. It also holds
 * four id lists, which the caller fills through the Add methods after construction.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class RecordBehaviorEvent : BaseCommand, ICommand
    {
        public DateTime TimeStampUtc { get; private set; }
        public double TimeStampOffset { get; private set; }
        public Guid StudentCaseId { get; private set; }
        public int? DurationInSeconds { get; private set; }
        public int? Severity { get; private set; }
        public int? Response { get; private set; }
        public int? GroupSize { get; private set; }
        public string Notes { get; private set; }
        public Guid PortalUserId { get; private set; }
        public Guid EventId { get; private set; }
        public IList<Guid> Behaviors { get; set; }
        public IList<Guid> Antecedents { get; set; }
        public IList<Guid> Consequences { get; set; }
        public IList<Guid> Locations { get; set; }

        public RecordBehaviorEvent(Guid studentCaseId, DateTime timestamp, int? durationInSeconds, int? severity, int? response, int? groupSize, string notes, Guid portalUserId, double timeStampOffset)
        {
            EventId = Guid.NewGuid();
            StudentCaseId = studentCaseId;
            DurationInSeconds = durationInSeconds;
            Severity = severity;
            Response = response;
            GroupSize = groupSize;
            Notes = notes;
            PortalUserId = portalUserId;
            // Converts the caller's local time to UTC by subtracting the offset in minutes, then
            // sets the kind to Utc. For example, 10:00 with an offset of -300 gives 15:00 UTC, and
            // 10:00 with 120 gives 08:00.
            TimeStampUtc = DateTime.SpecifyKind(timestamp.AddMinutes(-timeStampOffset), DateTimeKind.Utc);
            TimeStampOffset = timeStampOffset;
            // Each list starts empty and can be replaced through its public setter; if a list is
            // set to null, the matching Add method throws.
            Behaviors = new List<Guid>();
            Antecedents = new List<Guid>();
            Consequences = new List<Guid>();
            Locations = new List<Guid>();

        }

        /// <summary>
        /// Appends without checking for duplicates, so adding the same id twice stores it twice;
        /// the other three Add methods work the same way on their lists.
        /// </summary>
        public void AddBehavior(Guid behaviorId)
        {
            Behaviors.Add(behaviorId);
        }

        public void AddAntecedent(Guid antecedentId)
        {
            Antecedents.Add(antecedentId);
        }

        public void AddConsequence(Guid consequenceId)
        {
            Consequences.Add(consequenceId);
        }

        public void AddLocation(Guid locationId)
        {
            Locations.Add(locationId);
        }

        /// <summary>
        /// Performs no checks, so an empty StudentCaseId or empty lists pass.
        /// </summary>
        public void Validate()
        {

        }
    }
}
