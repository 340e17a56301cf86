/*
 * Persisted user row that stores favorite students as one comma-separated string, with
 * FavoriteStudents converting it to and from a Guid array.
 */
using SQLite;
using System;
using System.Linq;

namespace QuadeVio.Catalyst.Domain
{
    public class User : Entity<User>
    {
        [PrimaryKeyAttribute]
        public Guid PortalUserId { get; set; }
        public Guid OrganizationId { get; set; }
        [IndexedAttribute]
        public bool Active { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        [IndexedAttribute]
        public string IPadPin { get; set; }
        public bool CanViewAllStudents { get; set; }
        public bool IsCompassAdmin { get; set; }
        /// <summary>
        /// A new User starts with this set to true, and any later assignment replaces it.
        /// </summary>
        public bool CanEditSoapNotes { get; set; } = true;
        public bool? CanViewAllForms { get; set; }
        [IndexedAttribute]
        public bool IsDeleted { get; set; }
        public string FavoritesAsString { get; set; }

        [IgnoreAttribute]
        public string FullName { get { return FirstName + " " + LastName; } }
        public string AssignedSecurityGroups { get; set; }
        public string LoginId { get; set; }
        public int NotebookView { get; set; }
        public int NotebookFilter { get; set; }

        [IgnoreAttribute]
        public Guid[] FavoriteStudents { get
            {
                // Reading parses each comma-separated piece with new Guid, which throws
                // FormatException on a malformed piece. Writing joins the Guids with commas, and
                // an empty array writes an empty string that reads back as an empty array.
                return string.IsNullOrEmpty(FavoritesAsString) ? new Guid[0] : FavoritesAsString.Split(',').Select(x => new Guid(x)).ToArray(); 
            }
            set
            {
                FavoritesAsString = string.Join(",", value);
            }
        }
        
        public string OrgName { get; set; }
    }
}
