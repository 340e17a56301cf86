/*
 * Holds a user's identity, organization, names, PIN and login, permission flags, favorites and
 * security groups as strings, and notebook view settings. CS0618 obsolete-member warnings are
 * suppressed for the whole file.
 */
using System;

#pragma warning disable CS0618 // Type or member is obsolete

namespace QuadeVio.Catalyst.Models.Read
{
    public class UserModel
    {
        public Guid PortalUserId { get; set;  }
        public Guid OrganizationId { get; set; }
        public bool Active { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string IPadPin { get; set; }
        public string OrgName { get; set;  }
        public bool CanViewAllStudents { get; set; }
        public bool IsCompassAdmin { get; set; }
        /// <summary>
        /// Defaults to true, while the other bool properties start as false. CanViewAllForms is
        /// nullable and starts as null.
        /// </summary>
        public bool CanEditSoapNotes { get; set; } = true;
        public bool? CanViewAllForms { get; set; }
        public bool IsDeleted { get; set; }
        
        public string FavoritesAsString { get; set; }
        public string AssignedSecurityGroups { get; set; }
        public int NotebookView { get; set; }
        public int NotebookFilter { get; set; }
        
        public string LoginId { get; set; }

        public UserModel()
        {
        }
    }
}
