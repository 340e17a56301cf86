/*
 * Plain data for a named session group of a student case: one run flag per weekday, an automatic
 * flag, and integer mode and count settings. The momentum, correction, lock and maintenance level
 * settings also appear on StudentModel under the same names.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class SessionGroupModel
    {
        public Guid SessionGroupId { get; set; }
        public Guid StudentCaseId { get; set; }
        public string Name { get; set; }
        public bool RunMonday { get; set; }
        public bool RunTuesday { get; set; }
        public bool RunWednesday { get; set; }
        public bool RunThursday { get; set; }
        public bool RunFriday { get; set; }
        public bool RunSaturday { get; set; }
        public bool RunSunday { get; set; }
        public bool Automatic { get; set; }
        public int TargetSelectionMode { get; set; }
        public int CorrectionTrials { get; set; }
        public int MomentumProbes { get; set; }
        public int MomentumType { get; set; }
        public bool LockSessionSettings { get; set; }
        public Guid MaintenanceLevelToPullFrom { get; set; }
        /// <summary>
        /// Unlike MaintenanceLevelToPullFrom, this id may be null.
        /// </summary>
        public Guid? ExcludeTargetsFromMaintenanceLevel { get; set; }
        public bool IsDeleted { get; set; }
    }
}
