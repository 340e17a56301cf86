/*
 * Builds one form response. The constructor assigns a new response id and an empty answer list,
 * and callers then append answers through AddResponseAnswer.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class RecordFormResponse : BaseCommand, ICommand
    {
        public Guid FormResponseId { get; private set; }
        public Guid FormId { get; private set; }
        public Guid OrganizationId { get; private set; }
        public Guid StudentCaseId { get; private set; }
        public Guid TherapistId { get; set; }
        public DateTime? ResponseTimeStampUtc { get; set; }
        public double? ResponseTimeStampOffset { get; set; }

        /// <summary>
        /// The private setter stops the list from being swapped from outside, but its contents can
        /// still change through the getter as well as through AddResponseAnswer.
        /// </summary>
        public IList<AddFormResponseAnswer> FormResponseAnswers { get; private set; }

        public RecordFormResponse(Guid formId, Guid organizationId, Guid studentCaseId, Guid therapistId, DateTime? responseTimeStampUtc, double? responseTimeStampOffset)
        {
            FormResponseId = Guid.NewGuid();

            FormId = formId;
            OrganizationId = organizationId;
            StudentCaseId = studentCaseId;
            TherapistId = therapistId;
            ResponseTimeStampUtc = responseTimeStampUtc;
            ResponseTimeStampOffset = responseTimeStampOffset;

            FormResponseAnswers = new List<AddFormResponseAnswer>();
        }

        /// <summary>
        /// Appends in call order with no duplicate or null check.
        /// </summary>
        public void AddResponseAnswer(AddFormResponseAnswer data)
        {
            FormResponseAnswers.Add(data);
        }

        /// <summary>
        /// Performs no checks, so empty ids, null timestamps and an empty answer list all pass.
        /// </summary>
        public void Validate()
        {

        }
    }
}
