/*
 * Keeps one organization's settings as a Realm object keyed by the organization id string. The
 * constructor copies each argument into its property and turns the Guid into a string.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    public class Organization : RealmObject
	{
		public Organization(Guid organizationId, bool isUsingTeachingSessions, bool isSyncingDocuments, int syncIndividualStudents, string usernamePrefix, int accountStatus, string customLogo)
		{
			OrganizationId = organizationId.ToString();
			IsUsingTeachingSessions = isUsingTeachingSessions;
			IsSyncingDocuments = isSyncingDocuments;
			SyncIndividualStudents = syncIndividualStudents;
			UsernamePrefix = usernamePrefix;
			AccountStatus = accountStatus;
			// The customLogo argument is stored in CustomDeviceLogo, not in a property with the
			// same name.
			CustomDeviceLogo = customLogo;
		}

        public Organization()
		{
		}

		[PrimaryKey]
		public string OrganizationId { get; set; }

		public bool IsUsingTeachingSessions { get; set; }
		public string CustomDeviceLogo { get; set; }

		public bool IsSyncingDocuments { get; set; }
		/// <summary>
		/// This value and AccountStatus are stored as plain integers, with no range check.
		/// </summary>
		public int SyncIndividualStudents { get; set; }
		public string UsernamePrefix { get; set; }
		public int AccountStatus { get; set; }
	}
}
