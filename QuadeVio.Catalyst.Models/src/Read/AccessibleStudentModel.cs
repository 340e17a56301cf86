/*
 * Describes a student case: its id, the names, the student code, the portal user id and an
 * optional batch key.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class AccessibleStudentModel
    {
        public Guid StudentCaseId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string StudentCode { get; set; }
        public Guid PortalUserId { get; set; }
        public Guid? BatchKey { get; set; }
    }
}
