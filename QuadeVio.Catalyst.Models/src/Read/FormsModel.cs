using System;

namespace QuadeVio.Catalyst.Models.Read
{
    /// <summary>
    /// A form with its organization, name, access groups held in one string, and published flag.
    /// </summary>
    public class FormsModel
    {
        public Guid FormId { get; set; }
        public Guid OrganizationId { get; set; }
        public string Name { get; set; }
        public string SecurityGroupsWithAccess { get; set; }
        public bool IsPublished { get; set; }
        public DateTime DateLastUpdated { get; set; }
        public bool IsDeleted { get; set; }
    }
}
