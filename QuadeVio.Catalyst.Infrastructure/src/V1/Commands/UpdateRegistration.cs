/*
 * Immutable command carrying a last sync date, a current version and an optional student case id,
 * each set once in the constructor.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class UpdateRegistration : BaseCommand, ICommand
    {
        public DateTime LastSyncDate { get; private set; }
        public int CurrentVersion { get; private set; }
        public Guid? StudentCaseId { get; private set; }

        public UpdateRegistration(DateTime lastSyncDate, int currentVersion, Guid? studentCaseId)
        {
            LastSyncDate = lastSyncDate;
            CurrentVersion = currentVersion;
            StudentCaseId = studentCaseId;
        }

        /// <summary>
        /// Validate checks nothing, so any values, including a null StudentCaseId, are accepted.
        /// </summary>
        public void Validate()
        {
        }
    }
}
