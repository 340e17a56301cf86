/*
 * Stores one entry that joins a prompt schedule, identified by a long id, to a prompt code,
 * identified by its Guid as a string, with an optional position for ordering.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    [Preserve(true, false)]
    public class PromptScheduleCode : RealmObject
    {

        public PromptScheduleCode(long id, long promptScheduleId, Guid promptCodeId, int? position, Guid organizationId)
        {
            Id = id;
            PromptScheduleId = promptScheduleId;
            PromptCodeId = promptCodeId.ToString();
            Position = position;
            OrganizationId = organizationId.ToString();
        }

        [Preserve]
        public PromptScheduleCode()
        {
        }

        /// <summary>
        /// The caller supplies this key, and Realm refuses a plain add of a second object with the
        /// same Id.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public long Id { get; set; }

        [Preserve]
        public long PromptScheduleId { get; set; }

        [Preserve]
        public string PromptCodeId { get; set; }

        [Preserve]
        public int? Position { get; set; }

        [Preserve]
        public string OrganizationId { get; set; }
    }
}
