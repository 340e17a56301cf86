/*
 * Plain data holding a portal user, a student case and an organization id, with an optional batch
 * key and a deleted flag.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class SecurityPolicyModel
    {
        public Guid Id { get; set; }
        public Guid StudentCaseId { get; set; }
        public Guid OrganizationId { get; set; }
        public Guid PortalUserId { get; set; }
        public Guid? BatchKey { get; set; }
        public bool IsDeleted { get; set; }
    }
}
