/*
 * Holds one preference assessment as it is shown and run: its kind, measurement type, timing
 * limits and items, and the token and index used to resume an interrupted session. AssessmentName
 * and MeasurementName turn the enum values into display labels.
 */
using QuadeVio.Catalyst.Enums;
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// View model for a Preference view (PA, MS, TA, etc.)
    /// </summary>
    public class PreferenceViewModel
    {
        public Guid PreferenceId { get; set; }

        public string Name { get; set; }

        public string Definition { get; set; }

        public PreferenceKind Kind { get; set; }

        /// <summary>
        /// Read with HasFlag by MeasurementName, so it is tested flag by flag rather than compared
        /// as a whole.
        /// </summary>
        public MeasurementType Measurement { get; set; }

        /// <summary>
        /// For single-trial assessments, per third-party components needs,
        /// optionally overridden by allotted duration. Seconds.
        /// </summary>
        public int? SessionDurationSeconds { get; set; }

        /// <summary>
        /// For single-trial assessments, max amount of time to wait until user intervention. Seconds.
        /// </summary>
        public int? MaxIntervalSeconds { get; set; }

        /// <summary>
        /// For multi-trial assessments, the number of sessions to run
        /// </summary>
        public int? NumberOfSessions { get; set; }

        public bool AllowOverride { get; set; }

        /// <summary>
        /// Enumeration order of a Dictionary is not part of its contract, so callers that present
        /// items in a fixed order must sort them themselves.
        /// </summary>
        public Dictionary<Guid, PreferenceItemViewModel> Items { get; set; }

        /// <summary>
        /// To determine any potential interruption in the session. Simple implementation:
        /// Create a guid during the first prompt and if the app shuts down or the device is
        /// lost, on relaunch, attempt to find a session with the same token and continue
        /// where it left off
        /// /// </summary>
        public Guid? SessionToken { get; set; }

        /// <summary>
        /// If the session is an interruption of a previous session, get where
        /// prompting stopped
        /// </summary>
        public int SessionIndex { get; set; }

        public string AssessmentName()
        {
            // Kept for any Kind the switch does not list.
            string res = "Unknown";
            switch (Kind)
            {
                case PreferenceKind.SingleItem:
                    res = "Single Item";
                    break;
                case PreferenceKind.PairedChoice:
                    res = "Paired Choice";
                    break;
                case PreferenceKind.DirectObservation:
                    res = "Direct Observation";
                    break;
                case PreferenceKind.MultipleWith:
                    res = "Multiple Stimulus With Replacement";
                    break;
                case PreferenceKind.MultipleWithout:
                    res = "Multiple Stimulus Without Replacement";
                    break;
                default:
                    break;
            }
            return res;
        }

        public string MeasurementName()
        {
            // Checked in this order, so a value carrying both the Duration and the Weighted flag
            // reports Duration, and a value with neither reports Frequency.
            if (Measurement.HasFlag(MeasurementType.Duration))
            {
                return "Duration";
            }
            else if (Measurement.HasFlag(MeasurementType.Weighted))
            {
                return "Weighted";
            }
            else
            {
                return "Frequency";
            }
        }
    }
}
