/*
 * Keeps a portal user as a Realm object keyed by the portal user id, with Active, IPadPin and
 * IsDeleted indexed for lookups. The favourite students live in one comma-separated string: the
 * private Favorites method splits it into a list, and the add and remove methods edit that list
 * and join it back into the string. SecurityGroups is a Realm list of names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    /// <summary>
    /// A portal user of the organization, with the security groups and favourite students.
    /// </summary>
    public class User : RealmObject
    {
        public User()
        {
        }

        public User(Guid portalUserId, Guid organizationId, bool active, string firstName, bool isCompassAdmin, string lastName, string iPadPin,
            bool canViewAllStudents, bool? canViewAllForms, bool isDeleted, bool canEditSoapNotes, string loginId, int notebookView, int notebookFilter, string orgName)
        {
            PortalUserId = portalUserId.ToString();
            OrganizationId = organizationId.ToString();
            Active = active;
            FirstName = firstName;
            IsCompassAdmin = isCompassAdmin;
            LastName = lastName;
            IPadPin = iPadPin;
            CanViewAllStudents = canViewAllStudents;
            CanViewAllForms = canViewAllForms;
            IsDeleted = isDeleted;
            CanEditSoapNotes = canEditSoapNotes;
            LoginId = loginId;
            NotebookView = notebookView;
            NotebookFilter = notebookFilter;
            OrgName = orgName;
        }

        [PrimaryKey]
        public string PortalUserId { get; set; }

        public string OrganizationId { get; set; }

        [Indexed]
        public bool Active { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        [Indexed]
        public string IPadPin { get; set; }

        public bool CanViewAllStudents { get; set; }

        public bool IsCompassAdmin { get; set; }

        public bool CanEditSoapNotes { get; set; }

        public bool? CanViewAllForms { get; set; }

        [Indexed]
        public bool IsDeleted { get; set; }

        public string LoginId { get; set; }

        public int NotebookView { get; set; }

        public int NotebookFilter { get; set; }

        public string OrgName { get; set; }

        /// <summary>
        /// Comma-joined student case ids; null or empty means no favourites.
        /// </summary>
        public string FavoritesAsString { get; set; }

        public IList<string> SecurityGroups { get; }

        /// <summary>
        /// Adding an id that is already present leaves the string as it was: "a,b" plus "b" stays
        /// "a,b", while "a,b" plus "c" gives "a,b,c".
        /// </summary>
        public void AddStudentToFavorite(string studentCaseId)
        {
            var favorites = Favorites();
            if (!favorites.Contains(studentCaseId))
                favorites.Add(studentCaseId);
            FavoritesAsString = string.Join(",", favorites);
        }

        public void RemoveStudentFromFavorite(string studentCaseId)
        {
            // Drops every copy of the id; removing the last one leaves an empty string, which
            // Favorites reads back as an empty list.
            FavoritesAsString = string.Join(",", Favorites().Where(x => x != studentCaseId));
        }

        /// <summary>
        /// Returns a new list on each call, so a change counts only once it is joined back into
        /// FavoritesAsString.
        /// </summary>
        List<string> Favorites() =>
            string.IsNullOrEmpty(FavoritesAsString) ? new List<string>() : FavoritesAsString.Split(',').ToList();
    }
}
