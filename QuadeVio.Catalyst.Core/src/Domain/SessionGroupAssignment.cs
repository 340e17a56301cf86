/*
 * Links one target to a SessionGroup by id, with OrderNumber placing it within that group;
 * IsDeleted is indexed for filtering.
 */
using System;
using SQLite;
namespace QuadeVio.Catalyst.Domain
{
    public class SessionGroupAssignment : Entity<SessionGroupAssignment>
    {
        [PrimaryKey]
        public Guid SessionGroupAssignmentId { get; set; }
        public Guid SessionGroupId { get; set; }
        public Guid TargetId { get; set; }
        public int OrderNumber { get; set; }

        [Indexed]
        public bool IsDeleted { get; set; }
    }
}
