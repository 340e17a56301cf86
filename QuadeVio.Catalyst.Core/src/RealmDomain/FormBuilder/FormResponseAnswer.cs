using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain.FormBuilder
{
    [Preserve(AllMembers = true)]
    public class FormResponseAnswer : RealmObject
    {
        /// <summary>
        /// Form Response Answer Ctor
        /// </summary>
        public FormResponseAnswer(Guid formResponseAnswerId, Guid formResponseId, Guid formEntryId, string answer, DateTimeOffset responseTimeStampUtc)
        {
            FormResponseAnswerId = formResponseAnswerId.ToString();
            FormResponseId = formResponseId.ToString();
            FormEntryId = formEntryId.ToString();
            Answer = answer;
            ResponseTimeStampUtc = responseTimeStampUtc;
        }

        [Preserve]
        [PrimaryKey]
        public string FormResponseAnswerId { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public string FormResponseId { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public FormResponses FormResponse { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public string FormEntryId { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public FormEntries FormEntry { get; set; }

        /// <summary>
        /// WOVEN property
        /// displayed answer to the question example: team supervisor first name
        /// </summary>
        [Preserve]
        public string Answer { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public DateTimeOffset ResponseTimeStampUtc { get; set; }

        /// <summary>
        /// Empty ctor needed by Realm
        /// </summary>
        [Preserve]
        public FormResponseAnswer() { }
    }
}
