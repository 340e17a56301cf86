/*
 * Holds an in-memory answer draft that is not an Entity; its constructor assigns fresh ids.
 */
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class ResponseAnswersDraft
    {
        public Guid FormResponseAnswerId { get; set; }
        public Guid FormEntryId { get; set; }
        public string Answer { get; set; }
        public Guid FormResponseId { get; set; }

        /// <summary>
        /// Each new draft gets its own new answer id and response id.
        /// </summary>
        public ResponseAnswersDraft()
        {
            FormResponseAnswerId = System.Guid.NewGuid();
            FormResponseId = System.Guid.NewGuid();
        }
    }
}
