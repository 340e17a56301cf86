/*
 * Registers the app's persisted classes with the Realm default schema. Initialize makes a single
 * RealmSchema.AddDefaultTypes call that lists entity types, raw data types, form builder types,
 * assessment types, and the event log and settings types. Several namespaces are imported, so the
 * using aliases fix which class a short name in the list denotes. For example, PreferenceItem and
 * Forms are pinned to RealmDomain classes, and RealmAssesment names the Preference class.
 */
using Realms.Schema;

using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.RealmDomain.FormBuilder;
using QuadeVio.Catalyst.RealmDomain.Assessments;
using QuadeVio.Catalyst.RealmDomain.RawData;

using RealmAssesment = QuadeVio.Catalyst.RealmDomain.Assessments.Preference;
using PreferenceItem = QuadeVio.Catalyst.RealmDomain.Assessments.PreferenceItem;
using Behavior = QuadeVio.Catalyst.RealmDomain.Behavior;
using Forms = QuadeVio.Catalyst.RealmDomain.FormBuilder.Forms;
using FA = QuadeVio.Catalyst.RealmDomain.Assessments.FunctionalAnalysis;
using Sessions = QuadeVio.Catalyst.RealmDomain.TeachingSessions;
using Syncqueue = QuadeVio.Catalyst.RealmDomain.SyncingQueue;
using TeachingSession = QuadeVio.Catalyst.RealmDomain.TeachingSessions;
using TeachingSessions = QuadeVio.Catalyst.RealmDomain.TeachingSessions;
using QuadeVio.Catalyst.Core.RealmDomain;

/// <summary>
/// Holds no state, and its one static method is the whole of its work.
/// </summary>
internal class RealmModuleInitializer
{
    /// <summary>
    /// Must run before any Realm is opened with a configuration that relies on the default schema,
    /// or the listed classes are not part of that schema.
    /// </summary>
    public static void Initialize()
    {
        // A persisted class left out of this list is missing from the default schema. EventLogR is
        // listed by its full name from the Domain namespace rather than RealmDomain.
        RealmSchema.AddDefaultTypes(
            
                        typeof(Antecedent),
            typeof(AssignedStudent),
                        typeof(AuthenticationHistory),
            typeof(Behavior),
            typeof(Condition),
            typeof(Consequence),
                        typeof(Document),
            typeof(IntervalSchedule),
            typeof(Location),
                        typeof(Note),
            typeof(Organization),
            typeof(PartialIntervalSession),
            typeof(PromptCode),
            typeof(PromptScheduleCode),
            typeof(Registration),
                        typeof(Reminder),
            typeof(SecurityPolicy),
            typeof(SelectedProgram),
            typeof(SessionGroup),
            typeof(SessionGroupAssignment),
            typeof(Site),
            typeof(SoapNoteResponse),
            typeof(SoapNoteTemplates),
            typeof(Step),
            typeof(Student),
            typeof(SyncingQueue),
            typeof(Target),
            typeof(TargetConditionalDescriminationData),
            typeof(TargetNote),
            typeof(TeachingSessions),
            typeof(TeachingState),
                        typeof(TemporaryStorage),
            typeof(User),
            typeof(UserRegistration),
            typeof(Video),
            typeof(VideoTransmissionLog),
            typeof(VSessionGroup),

            typeof(BehaviorDurationData),
            typeof(BehaviorEventData),
            typeof(BehaviorMomentaryData),
            typeof(BehaviorRateData),
            typeof(FunctionalAnalysisData),
            typeof(PartialIntervalData),
            typeof(PreferenceItemData),
            typeof(TargetAnecdoteData),
            typeof(TargetData),
            typeof(TargetDurationData),
            typeof(TargetEchoicData),
            typeof(TargetFluencyData),
            typeof(TargetIntervalData),
            typeof(TargetMomentaryData),

            typeof(TargetPartialIntervalData),
            typeof(TargetQuantityData),
            typeof(TargetToiletData),
            typeof(TargetWholeIntervalData),
            typeof(TAStepData),

            typeof(ToiletData),
            typeof(VPreference),

            typeof(FormEntries),
            typeof(FormEntryParameters),
            typeof(FormResponseAnswer),
            typeof(FormResponses),
            typeof(Forms),

            typeof(FA),
            typeof(FunctionalAnalysisOrderedSession),
            typeof(RealmAssesment),
            typeof(PreferenceItem),

            // Event Log
            typeof(QuadeVio.Catalyst.Domain.EventLogR),
            typeof(SelectedMaintenanceSettings),
            typeof(SelectedSessionSettings)
        );
    }
}
