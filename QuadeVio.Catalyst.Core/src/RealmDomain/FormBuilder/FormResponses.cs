/*
 * Defines a response record stored in Realm. It refers to a form, an organization, a student and a
 * user, each held both as a string id and as an object link, and it also holds an optional UTC
 * timestamp, an optional numeric offset and a portal-entry flag. The properties use backing fields
 * while the object is unmanaged and Realm accessors once it is managed. The nested RealmHelper
 * creates empty instances and copies field values in when the object is added, storing each linked
 * object in the same realm first. It also supplies FormResponseId as the primary key.
 */
using Realms;
using System;

namespace QuadeVio.Catalyst.RealmDomain.FormBuilder
{
    [Preserve(true, false)]
    [Woven(typeof(FormResponses.RealmHelper))]
    public class FormResponses : RealmObject
    {
        private string _FormResponseId;
        private string _FormId;
        private Forms _Form;
        private Organization _Organization;
        private string _OrganizationId;
        private string _StudentCaseId;
        private Student _Student;
        private string _TherapistId;
        private User _User;
        /// <summary>
        /// For these nullable fields, null is the default. CopyToRealm writes them without any
        /// skipDefaults check, so a null is stored explicitly rather than skipped.
        /// </summary>
        private DateTimeOffset? _ResponseTimeStampUtc;
        private double? _ResponseTimeStampOffset;
        private bool _WasEnteredOnPortal;

        /// <summary>
        /// All four Guid ids become their default 36-character lowercase string form. The Form,
        /// Organization, Student and User links are not set here and stay null until assigned,
        /// while the timestamp and offset may be passed as null.
        /// </summary>
        public FormResponses(Guid formResponseId, Guid formId, Guid organizationId,
            Guid studentCaseId, Guid therapistId, DateTimeOffset? responseTimestampUtc, double? responseTimeStampOffset, bool wasEnteredOnPortal)
        {
            FormResponseId = formResponseId.ToString();
            FormId = formId.ToString();
            OrganizationId = organizationId.ToString();
            StudentCaseId = studentCaseId.ToString();
            TherapistId = therapistId.ToString();
            ResponseTimeStampUtc = responseTimestampUtc;
            ResponseTimeStampOffset = responseTimeStampOffset;
            WasEnteredOnPortal = wasEnteredOnPortal;
        }

        [Preserve]
        public FormResponses() { }

        /// <summary>
        /// This is the primary key, written with SetStringValueUnique while managed. CopyToRealm
        /// does not copy it, and TryGetPrimaryKeyValue exposes it.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        [WovenProperty]
        public string FormResponseId
        {
            // When unmanaged, the getter returns the field and the setter stores the value and
            // raises PropertyChanged. When managed, both go through the realm, and the remaining
            // properties repeat this pattern.
            get => IsManaged ? GetStringValue(nameof(FormResponseId)) : _FormResponseId;
            set { if (!IsManaged) { _FormResponseId = value; RaisePropertyChanged(nameof(FormResponseId)); } else { SetStringValueUnique(nameof(FormResponseId), value); } }
        }

        [Preserve]
        [WovenProperty]
        public string FormId
        {
            get => IsManaged ? GetStringValue(nameof(FormId)) : _FormId;
            set { if (!IsManaged) { _FormId = value; RaisePropertyChanged(nameof(FormId)); } else { SetStringValue(nameof(FormId), value); } }
        }

        [Preserve]
        [WovenProperty]
        public Forms Form
        {
            // The Form link and the FormId string are independent stored values: setting one never
            // updates the other. The same holds for Organization, Student and User and their ids.
            get => IsManaged ? GetObjectValue<Forms>(nameof(Form)) : _Form;
            set { if (!IsManaged) { _Form = value; RaisePropertyChanged(nameof(Form)); } else { SetObjectValue<Forms>(nameof(Form), value); } }
        }

        [Preserve]
        [WovenProperty]
        public Organization Organization
        {
            get => IsManaged ? GetObjectValue<Organization>(nameof(Organization)) : _Organization;
            set { if (!IsManaged) { _Organization = value; RaisePropertyChanged(nameof(Organization)); } else { SetObjectValue<Organization>(nameof(Organization), value); } }
        }

        [Preserve]
        [WovenProperty]
        public string OrganizationId
        {
            get => IsManaged ? GetStringValue(nameof(OrganizationId)) : _OrganizationId;
            set { if (!IsManaged) { _OrganizationId = value; RaisePropertyChanged(nameof(OrganizationId)); } else { SetStringValue(nameof(OrganizationId), value); } }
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
            get => IsManaged ? GetObjectValue<Student>(nameof(Student)) : _Student;
            set { if (!IsManaged) { _Student = value; RaisePropertyChanged(nameof(Student)); } else { SetObjectValue<Student>(nameof(Student), value); } }
        }

        [Preserve]
        [WovenProperty]
        public string TherapistId
        {
            get => IsManaged ? GetStringValue(nameof(TherapistId)) : _TherapistId;
            set { if (!IsManaged) { _TherapistId = value; RaisePropertyChanged(nameof(TherapistId)); } else { SetStringValue(nameof(TherapistId), value); } }
        }

        [Preserve]
        [WovenProperty]
        public User User
        {
            get => IsManaged ? GetObjectValue<User>(nameof(User)) : _User;
            set { if (!IsManaged) { _User = value; RaisePropertyChanged(nameof(User)); } else { SetObjectValue<User>(nameof(User), value); } }
        }

        [Preserve]
        [WovenProperty]
        public DateTimeOffset? ResponseTimeStampUtc
        {
            // The nullable accessors let a managed object hold no value at all, which the
            // non-nullable DateTimeOffset accessors cannot.
            get => IsManaged ? GetNullableDateTimeOffsetValue(nameof(ResponseTimeStampUtc)) : _ResponseTimeStampUtc;
            set { if (!IsManaged) { _ResponseTimeStampUtc = value; RaisePropertyChanged(nameof(ResponseTimeStampUtc)); } else { SetNullableDateTimeOffsetValue(nameof(ResponseTimeStampUtc), value); } }
        }

        [Preserve]
        [WovenProperty]
        public double? ResponseTimeStampOffset
        {
            get => IsManaged ? GetNullableDoubleValue(nameof(ResponseTimeStampOffset)) : _ResponseTimeStampOffset;
            set { if (!IsManaged) { _ResponseTimeStampOffset = value; RaisePropertyChanged(nameof(ResponseTimeStampOffset)); } else { SetNullableDoubleValue(nameof(ResponseTimeStampOffset), value); } }
        }

        [Preserve]
        [WovenProperty]
        public bool WasEnteredOnPortal
        {
            get => IsManaged ? GetBooleanValue(nameof(WasEnteredOnPortal)) : _WasEnteredOnPortal;
            set { if (!IsManaged) { _WasEnteredOnPortal = value; RaisePropertyChanged(nameof(WasEnteredOnPortal)); } else { SetBooleanValue(nameof(WasEnteredOnPortal), value); } }
        }

        private class RealmHelper : Realms.Weaving.IRealmObjectHelper
        {
            [Preserve]
            public RealmHelper() { }

            public RealmObject CreateInstance() => new FormResponses();

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                // Copies the backing fields into the stored object through the properties, which
                // write to the realm because the instance now belongs to one. With skipDefaults
                // true, the string ids are skipped when null and WasEnteredOnPortal is skipped
                // when false. So _WasEnteredOnPortal false writes nothing and true writes true,
                // while skipDefaults false writes every value, defaults included.
                var typedInstance = (FormResponses)instance;
                if (!skipDefaults || typedInstance._FormId != null) { typedInstance.FormId = typedInstance._FormId; }
                // Each non-null linked object is added to this realm with the same update flag
                // before its link is set. The link assignment runs unconditionally, so a null
                // field clears that link even when skipDefaults is true.
                if (typedInstance._Form != null) { instance.Realm.Add(typedInstance._Form, update); }
                typedInstance.Form = typedInstance._Form;
                if (typedInstance._Organization != null) { instance.Realm.Add(typedInstance._Organization, update); }
                typedInstance.Organization = typedInstance._Organization;
                if (!skipDefaults || typedInstance._OrganizationId != null) { typedInstance.OrganizationId = typedInstance._OrganizationId; }
                if (!skipDefaults || typedInstance._StudentCaseId != null) { typedInstance.StudentCaseId = typedInstance._StudentCaseId; }
                if (typedInstance._Student != null) { instance.Realm.Add(typedInstance._Student, update); }
                typedInstance.Student = typedInstance._Student;
                if (!skipDefaults || typedInstance._TherapistId != null) { typedInstance.TherapistId = typedInstance._TherapistId; }
                if (typedInstance._User != null) { instance.Realm.Add(typedInstance._User, update); }
                typedInstance.User = typedInstance._User;
                // The timestamp and offset have no default check, so they are always written, null
                // included.
                typedInstance.ResponseTimeStampUtc = typedInstance._ResponseTimeStampUtc;
                typedInstance.ResponseTimeStampOffset = typedInstance._ResponseTimeStampOffset;
                if (!skipDefaults || typedInstance._WasEnteredOnPortal != false) { typedInstance.WasEnteredOnPortal = typedInstance._WasEnteredOnPortal; }
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var typedInstance = (FormResponses)instance;
                // Exposes FormResponseId through the property, which is the backing field before
                // the object is managed, and always reports true.
                value = typedInstance.FormResponseId;
                return true;
            }
        }
    }
}
