/*
 * Links one target to a session group at the position given by OrderNumber, storing both ids as
 * Guid strings. The Target link is a separate Realm relationship that the constructor leaves
 * unset.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    [Preserve(AllMembers = true)]
    public class SessionGroupAssignment : RealmObject
    {
        public SessionGroupAssignment(Guid sessionGroupAssignmentId,
            Guid sessionGroupId,
            Guid targetId,
            int orderNumber,
            bool isDeleted)
        {
            SessionGroupAssignmentId = sessionGroupAssignmentId.ToString();
            SessionGroupId = sessionGroupId.ToString();
            TargetId = targetId.ToString();

            OrderNumber = orderNumber;
            IsDeleted = isDeleted;
        }

        [Preserve]
        public SessionGroupAssignment()
        {
        }

        [PrimaryKey, Preserve]
        public string SessionGroupAssignmentId { get; set; }

        [Preserve]
        public string SessionGroupId { get; set; }

        [Preserve]
        public string TargetId { get; set; }

        /// <summary>
        /// The constructor does not fill this, so it stays null until it is set, even when TargetId
        /// holds an id.
        /// </summary>
        [Preserve]
        public Target Target { get; set; }

        [Preserve]
        public int OrderNumber { get; set; }

        [Indexed, Preserve]
        public bool IsDeleted { get; set; }
    }
}
