/*
 * Plain data placing a target in a session group, with an order number and a deleted flag.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class SessionGroupAssignmentModel
    {
        public Guid SessionGroupAssignmentId { get; set; }
        public Guid SessionGroupId { get; set; }
        public Guid TargetId { get; set; }
        public int OrderNumber { get; set; }
        public bool IsDeleted { get; set; }
    }
}
