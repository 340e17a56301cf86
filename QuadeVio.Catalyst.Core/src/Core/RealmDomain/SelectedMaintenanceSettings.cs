/*
 * Persists one maintenance-group selection as a Realm object: the group id, two flags, and the
 * chosen levels flattened into one comma-joined string. The constructor that takes arguments and
 * Update both build the string the same way, so it has the same shape whichever path wrote it.
 */
using Realms;
namespace QuadeVio.Catalyst.Core.RealmDomain
{
    [Preserve(AllMembers = true, Conditional = false)]
    public class SelectedMaintenanceSettings : RealmObject
    {
        [Preserve]
        public string MaintenanceGroupId { get; protected internal set; }

        [Preserve]
        public bool IsDefaultMaintenanceSelected { get; protected internal set; }

        [Preserve]
        public bool AllMaintenanceSelected { get; protected internal set; }

        [Preserve]
        public string CommaSeperatedSelectedMaintenanceLevels { get; protected internal set; }

        /// <summary>
        /// Realm needs a parameterless constructor to create instances when it reads stored
        /// objects.
        /// </summary>
        [Preserve]
        public SelectedMaintenanceSettings()
        {
        }

        public SelectedMaintenanceSettings(string id, bool isDefault, bool allMaintenance, string[] selectedLevels)
        {
            MaintenanceGroupId = id;
            IsDefaultMaintenanceSelected = isDefault;
            AllMaintenanceSelected = allMaintenance;
            // string.Join flattens the array, so {"1","3"} becomes "1,3"; a null array throws
            // ArgumentNullException.
            CommaSeperatedSelectedMaintenanceLevels = string.Join(",", selectedLevels);
        }

        public void Update(bool isDefaultMaintenanceSelected, bool allMaintenance, string[] selectedLevels)
        {
            IsDefaultMaintenanceSelected = isDefaultMaintenanceSelected;
            AllMaintenanceSelected = allMaintenance;
            CommaSeperatedSelectedMaintenanceLevels = string.Join(",", selectedLevels);
        }
    }
}
