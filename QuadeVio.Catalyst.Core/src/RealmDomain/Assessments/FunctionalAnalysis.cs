/*
 * Defines a record stored in Realm that is tied to a student case. It holds a name, a session
 * count and duration, a status code, behavior and condition text, a last-updated time, and archive
 * and soft-delete flags. Every property switches on IsManaged: it uses its private backing field
 * before the object is added to a realm and the Realm accessors afterwards. The nested RealmHelper
 * is the link to Realm: it creates empty instances, copies the backing-field values into the
 * stored object when the object is added, and exposes the primary key.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain.Assessments
{
    [Preserve(true, false)]
    [Woven(typeof(FunctionalAnalysis.RealmHelper))]
    public class FunctionalAnalysis : RealmObject
    {
        /// <summary>
        /// These fields hold the data only while the object is unmanaged. Once it is managed the
        /// properties stop reading them, and CopyToRealm reads them a single time to move their
        /// contents into the realm.
        /// </summary>
        private string _FunctionalAnalysisId;
        private string _StudentCaseId;
        private Student _Student;
        private string _Name;
        private int _NumberOfSessions;
        private int _SessionDuration;
        private int _Status;
        private string _Behaviors;
        private string _Conditions;
        private DateTimeOffset _DateLastUpdated;
        private bool _Archived;
        private bool _IsDeleted;

        /// <summary>
        /// Both Guid arguments are stored in their default ToString form, 36 lowercase hex digits
        /// and hyphens, so lookups by these ids must use the same form. Student and Archived are
        /// not set here, so they stay null and false until they are assigned.
        /// </summary>
        public FunctionalAnalysis(Guid functionalAnalysisId, Guid studentCaseId, string name, int numberOfSessions,
            int sessionDuration, int status, string behaviors, string conditions,
            DateTimeOffset dateLastUpdated, bool isDeleted)
        {
            FunctionalAnalysisId = functionalAnalysisId.ToString();
            StudentCaseId = studentCaseId.ToString();
            Name = name;
            NumberOfSessions = numberOfSessions;
            SessionDuration = sessionDuration;
            Status = status;
            Behaviors = behaviors;
            Conditions = conditions;
            DateLastUpdated = dateLastUpdated;
            IsDeleted = isDeleted;
        }

        /// <summary>
        /// CreateInstance relies on this constructor. It sets nothing, so every field starts at
        /// null, zero or false.
        /// </summary>
        [Preserve]
        public FunctionalAnalysis() { }

        /// <summary>
        /// This is the primary key, written with SetStringValueUnique while managed. CopyToRealm
        /// leaves it out, and TryGetPrimaryKeyValue is where the helper exposes it.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        [WovenProperty]
        public string FunctionalAnalysisId
        {
            // When unmanaged, the getter returns the field and the setter stores the value and
            // raises PropertyChanged. When managed, both go to the realm and the field is left
            // alone. Every property below follows this pattern.
            get => IsManaged ? GetStringValue(nameof(FunctionalAnalysisId)) : _FunctionalAnalysisId;
            set { if (!IsManaged) { _FunctionalAnalysisId = value; RaisePropertyChanged(nameof(FunctionalAnalysisId)); } else { SetStringValueUnique(nameof(FunctionalAnalysisId), value); } }
        }

        [Preserve]
        [WovenProperty]
        public string StudentCaseId
        {
            get => IsManaged ? GetStringValue(nameof(StudentCaseId)) : _StudentCaseId;
            set { if (!IsManaged) { _StudentCaseId = value; RaisePropertyChanged(nameof(StudentCaseId)); } else { SetStringValue(nameof(StudentCaseId), value); } }
        }

        [Preserve]
        [WovenProperty]
        public Student Student
        {
            // The Student link and the StudentCaseId string are stored separately, and neither
            // setter changes the other, so callers must keep the two consistent.
            get => IsManaged ? GetObjectValue<Student>(nameof(Student)) : _Student;
            set { if (!IsManaged) { _Student = value; RaisePropertyChanged(nameof(Student)); } else { SetObjectValue<Student>(nameof(Student), value); } }
        }

        [Preserve]
        [WovenProperty]
        public string Name
        {
            get => IsManaged ? GetStringValue(nameof(Name)) : _Name;
            set { if (!IsManaged) { _Name = value; RaisePropertyChanged(nameof(Name)); } else { SetStringValue(nameof(Name), value); } }
        }

        [Preserve]
        [WovenProperty]
        public int NumberOfSessions
        {
            get => IsManaged ? (int)GetRealmIntegerValue<int>(nameof(NumberOfSessions)) : _NumberOfSessions;
            set { if (!IsManaged) { _NumberOfSessions = value; RaisePropertyChanged(nameof(NumberOfSessions)); } else { SetRealmIntegerValue<int>(nameof(NumberOfSessions), value); } }
        }

        [Preserve]
        [WovenProperty]
        public int SessionDuration
        {
            get => IsManaged ? (int)GetRealmIntegerValue<int>(nameof(SessionDuration)) : _SessionDuration;
            set { if (!IsManaged) { _SessionDuration = value; RaisePropertyChanged(nameof(SessionDuration)); } else { SetRealmIntegerValue<int>(nameof(SessionDuration), value); } }
        }

        [Preserve]
        [WovenProperty]
        public int Status
        {
            get => IsManaged ? (int)GetRealmIntegerValue<int>(nameof(Status)) : _Status;
            set { if (!IsManaged) { _Status = value; RaisePropertyChanged(nameof(Status)); } else { SetRealmIntegerValue<int>(nameof(Status), value); } }
        }

        [Preserve]
        [WovenProperty]
        public string Behaviors
        {
            get => IsManaged ? GetStringValue(nameof(Behaviors)) : _Behaviors;
            set { if (!IsManaged) { _Behaviors = value; RaisePropertyChanged(nameof(Behaviors)); } else { SetStringValue(nameof(Behaviors), value); } }
        }

        [Preserve]
        [WovenProperty]
        public string Conditions
        {
            get => IsManaged ? GetStringValue(nameof(Conditions)) : _Conditions;
            set { if (!IsManaged) { _Conditions = value; RaisePropertyChanged(nameof(Conditions)); } else { SetStringValue(nameof(Conditions), value); } }
        }

        [Preserve]
        [WovenProperty]
        public DateTimeOffset DateLastUpdated
        {
            get => IsManaged ? GetDateTimeOffsetValue(nameof(DateLastUpdated)) : _DateLastUpdated;
            set { if (!IsManaged) { _DateLastUpdated = value; RaisePropertyChanged(nameof(DateLastUpdated)); } else { SetDateTimeOffsetValue(nameof(DateLastUpdated), value); } }
        }

        [Preserve]
        [WovenProperty]
        public bool Archived
        {
            get => IsManaged ? GetBooleanValue(nameof(Archived)) : _Archived;
            set { if (!IsManaged) { _Archived = value; RaisePropertyChanged(nameof(Archived)); } else { SetBooleanValue(nameof(Archived), value); } }
        }

        [Indexed]
        [Preserve]
        [WovenProperty]
        public bool IsDeleted
        {
            get => IsManaged ? GetBooleanValue(nameof(IsDeleted)) : _IsDeleted;
            set { if (!IsManaged) { _IsDeleted = value; RaisePropertyChanged(nameof(IsDeleted)); } else { SetBooleanValue(nameof(IsDeleted), value); } }
        }

        private class RealmHelper : Realms.Weaving.IRealmObjectHelper
        {
            [Preserve]
            public RealmHelper() { }

            public RealmObject CreateInstance() => new FunctionalAnalysis();

            /// <summary>
            /// Assigns each backing field through its property, and those writes reach the realm
            /// because the instance already belongs to one. With skipDefaults true, a field still
            /// at null, 0 or false is skipped: _Status 0 leaves Status unwritten, while _Status 3
            /// writes 3.
            /// </summary>
            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                var typedInstance = (FunctionalAnalysis)instance;
                if (!skipDefaults || typedInstance._StudentCaseId != null) { typedInstance.StudentCaseId = typedInstance._StudentCaseId; }
                // A non-null Student is added to the same realm with the same update flag before
                // the link is set. The link assignment itself always runs, so a null _Student
                // clears the link whatever skipDefaults is.
                if (typedInstance._Student != null) { instance.Realm.Add(typedInstance._Student, update); }
                typedInstance.Student = typedInstance._Student;
                if (!skipDefaults || typedInstance._Name != null) { typedInstance.Name = typedInstance._Name; }
                if (!skipDefaults || typedInstance._NumberOfSessions != 0) { typedInstance.NumberOfSessions = typedInstance._NumberOfSessions; }
                if (!skipDefaults || typedInstance._SessionDuration != 0) { typedInstance.SessionDuration = typedInstance._SessionDuration; }
                if (!skipDefaults || typedInstance._Status != 0) { typedInstance.Status = typedInstance._Status; }
                if (!skipDefaults || typedInstance._Behaviors != null) { typedInstance.Behaviors = typedInstance._Behaviors; }
                if (!skipDefaults || typedInstance._Conditions != null) { typedInstance.Conditions = typedInstance._Conditions; }
                // There is no default check here, so DateLastUpdated is written even when it was
                // never set.
                typedInstance.DateLastUpdated = typedInstance._DateLastUpdated;
                if (!skipDefaults || typedInstance._Archived != false) { typedInstance.Archived = typedInstance._Archived; }
                if (!skipDefaults || typedInstance._IsDeleted != false) { typedInstance.IsDeleted = typedInstance._IsDeleted; }
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var typedInstance = (FunctionalAnalysis)instance;
                // Reads the id through the property, which on an unmanaged instance is the backing
                // field, and reports true whatever the id holds.
                value = typedInstance.FunctionalAnalysisId;
                return true;
            }
        }
    }
}
