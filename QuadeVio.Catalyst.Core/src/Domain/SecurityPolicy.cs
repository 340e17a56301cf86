/*
 * Stores one security policy row tying a portal user to a student case and organization.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class SecurityPolicy : Entity<SecurityPolicy>
    {
        /// <summary>
        /// The auto-incremented integer key is serialised by Newtonsoft.Json under the name IntId.
        /// </summary>
        [PrimaryKey, AutoIncrement, JsonProperty("IntId")]
        public int Id { get; set; }
        public Guid StudentCaseId { get; set; }

        [Indexed]
        public Guid PortalUserId { get; set; }
        public Guid OrganizationId { get; set; }
        public bool IsDeleted { get; set; }
        public Guid? BatchKey { get; set; }
    }
}
