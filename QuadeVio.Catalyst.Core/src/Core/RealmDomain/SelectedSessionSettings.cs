/*
 * Stores the session options chosen for one session group as a Realm object. The eleven values are
 * set together, either by the full constructor or, except for SessionGroupId, by Update. Their
 * setters are protected internal, so outside this assembly and its subclasses the object is
 * read-only and can only be changed through those methods. Realm relies on the parameterless
 * constructor and the Preserve attributes to create and map instances.
 */
using Realms;

namespace QuadeVio.Catalyst.Core.RealmDomain
{
    /// <summary>
    /// Preserve keeps all members from being removed by the linker, since Realm reaches them
    /// through reflection.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class SelectedSessionSettings : RealmObject
    {
        /// <summary>
        /// The full constructor fills all eleven settings, including SessionGroupId, for a new
        /// unmanaged object.
        /// </summary>
        public SelectedSessionSettings(string sessionGroupId, int momentumType, int targetSelectionMode, int correctionTrials, bool autoAdvance, int numberMomentumProbes, bool momentumProbes,
            bool massTrials, bool stickyPrograms, int sessionKind, bool isDefaultOption)
        {
            MomentumType = momentumType;
            TargetSelectionMode = targetSelectionMode;
            // The correctionTrials argument is stored in CorrectTrials.
            CorrectTrials = correctionTrials;
            AutoAdvance = autoAdvance;
            NumberMomentumProbes = numberMomentumProbes;
            MomentumProbes = momentumProbes;
            MassTrials = massTrials;
            StickyPrograms = stickyPrograms;
            SessionKind = sessionKind;
            SessionGroupId = sessionGroupId;
            IsDefaultSessionSelected = isDefaultOption;
        }

        /// <summary>
        /// Realm needs this constructor to create instances when reading stored objects.
        /// </summary>
        [Preserve]
        public SelectedSessionSettings() { }

        /// <summary>
        /// SessionGroupId is set only by the full constructor here, and Update leaves it untouched.
        /// </summary>
        public string SessionGroupId { get; protected internal set; }

        public int MomentumType { get; protected internal set; }

        public int TargetSelectionMode { get; protected internal set; }

        public int CorrectTrials { get; protected internal set; }

        public int NumberMomentumProbes { get; protected internal set; }

        public bool AutoAdvance { get; protected internal set; }

        public bool MomentumProbes { get; protected internal set; }

        public bool MassTrials { get; protected internal set; }

        public bool StickyPrograms { get; protected internal set; }

        public bool IsDefaultSessionSelected { get; protected internal set; }

        public int SessionKind { get; protected internal set; }

        /// <summary>
        /// Update overwrites the other ten settings at once. On an object already managed by a
        /// Realm, it must run inside a write transaction, as Realm requires for any property
        /// change.
        /// </summary>
        public void Update(int momentumType, int targetSelectionMode, int correctionTrials, bool autoAdvance, int numberMomentumProbes, bool momentumProbes,
          bool massTrials, bool stickyPrograms, int sessionKind, bool isDefaultOption)
        {
            MomentumType = momentumType;
            TargetSelectionMode = targetSelectionMode;
            CorrectTrials = correctionTrials;
            AutoAdvance = autoAdvance;
            NumberMomentumProbes = numberMomentumProbes;
            MomentumProbes = momentumProbes;
            MassTrials = massTrials;
            StickyPrograms = stickyPrograms;
            SessionKind = sessionKind;
            IsDefaultSessionSelected = isDefaultOption;
        }
    }
}
