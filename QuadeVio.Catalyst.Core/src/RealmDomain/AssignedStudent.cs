/*
 * AssignedStudent is a record stored in Realm that ties a student case to a portal user. It holds
 * first and last names, a code, a batch key, and links to a Student and a User. Its primary key is
 * built from the case and portal user identifiers, so each pair maps to exactly one key.
 * Properties use backing fields while unmanaged and Realm accessors once managed. When an
 * unmanaged instance is added, the nested RealmHelper creates instances, supplies the key and
 * copies the backing fields, adding both linked objects first. StudentNameOrCode picks a display
 * string from the stored values.
 */
namespace QuadeVio.Catalyst.RealmDomain
{
    using System;
    using Realms;
    using Realms.Weaving;
    using Realms.Schema;

    [Preserve(AllMembers = true)]
    [Woven(typeof(AssignedStudent.RealmHelper))]
    public class AssignedStudent : RealmObject
    {
        /// <summary>
        /// These backing fields are read only while the object is unmanaged; CopyToRealm moves them
        /// into storage when the object is added.
        /// </summary>
        private string _studentUserId;
        private string _studentCaseId;
        private Student _student;
        private string _portalUserId;
        private User _user;
        private string _firstName;
        private string _lastName;
        private string _studentCode;
        private string _batchKey;

        /// <summary>
        /// Primary key, written on managed objects with SetStringValueUnique. The public
        /// constructor derives it from the case and portal user Guids instead of taking it as a
        /// parameter.
        /// </summary>
        [PrimaryKey, Preserve, WovenProperty]
        public string StudentUserId
        {
            get
            {
                if (IsManaged)
                {
                    return GetStringValue("StudentUserId");
                }

                return _studentUserId;
            }
            set
            {
                if (!IsManaged)
                {
                    _studentUserId = value;
                    RaisePropertyChanged("StudentUserId");
                    return;
                }

                SetStringValueUnique("StudentUserId", value);
            }
        }

        /// <summary>
        /// Stored as text; the constructor fills it from a Guid.
        /// </summary>
        [Preserve, WovenProperty]
        public string StudentCaseId
        {
            get
            {
                if (IsManaged)
                {
                    return GetStringValue("StudentCaseId");
                }

                return _studentCaseId;
            }
            set
            {
                if (!IsManaged)
                {
                    _studentCaseId = value;
                    RaisePropertyChanged("StudentCaseId");
                    return;
                }

                SetStringValue("StudentCaseId", value);
            }
        }

        /// <summary>
        /// Link to a Student. While unmanaged it is a plain reference; CopyToRealm adds the Student
        /// to the Realm before linking it.
        /// </summary>
        [Preserve, WovenProperty]
        public Student Student
        {
            get
            {
                if (IsManaged)
                {
                    return GetObjectValue<Student>("Student");
                }

                return _student;
            }
            set
            {
                if (!IsManaged)
                {
                    _student = value;
                    RaisePropertyChanged("Student");
                    return;
                }

                SetObjectValue<Student>("Student", value);
            }
        }

        /// <summary>
        /// Text form of the portal user's Guid, which also forms the second half of StudentUserId.
        /// </summary>
        [Preserve, WovenProperty]
        public string PortalUserId
        {
            get
            {
                if (IsManaged)
                {
                    return GetStringValue("PortalUserId");
                }

                return _portalUserId;
            }
            set
            {
                if (!IsManaged)
                {
                    _portalUserId = value;
                    RaisePropertyChanged("PortalUserId");
                    return;
                }

                SetStringValue("PortalUserId", value);
            }
        }

        /// <summary>
        /// Link to a User, added to the Realm by CopyToRealm before the link is set.
        /// </summary>
        [Preserve, WovenProperty]
        public User User
        {
            get
            {
                if (IsManaged)
                {
                    return GetObjectValue<User>("User");
                }

                return _user;
            }
            set
            {
                if (!IsManaged)
                {
                    _user = value;
                    RaisePropertyChanged("User");
                    return;
                }

                SetObjectValue<User>("User", value);
            }
        }

        [Preserve, WovenProperty]
        public string FirstName
        {
            get
            {
                if (IsManaged)
                {
                    return GetStringValue("FirstName");
                }

                return _firstName;
            }
            set
            {
                if (!IsManaged)
                {
                    _firstName = value;
                    RaisePropertyChanged("FirstName");
                    return;
                }

                SetStringValue("FirstName", value);
            }
        }

        [Preserve, WovenProperty]
        public string LastName
        {
            get
            {
                if (IsManaged)
                {
                    return GetStringValue("LastName");
                }

                return _lastName;
            }
            set
            {
                if (!IsManaged)
                {
                    _lastName = value;
                    RaisePropertyChanged("LastName");
                    return;
                }

                SetStringValue("LastName", value);
            }
        }

        /// <summary>
        /// When this is non-empty, StudentNameOrCode returns it instead of the names.
        /// </summary>
        [Preserve, WovenProperty]
        public string StudentCode
        {
            get
            {
                if (IsManaged)
                {
                    return GetStringValue("StudentCode");
                }

                return _studentCode;
            }
            set
            {
                if (!IsManaged)
                {
                    _studentCode = value;
                    RaisePropertyChanged("StudentCode");
                    return;
                }

                SetStringValue("StudentCode", value);
            }
        }

        [Preserve, WovenProperty]
        public string BatchKey
        {
            get
            {
                if (IsManaged)
                {
                    return GetStringValue("BatchKey");
                }

                return _batchKey;
            }
            set
            {
                if (!IsManaged)
                {
                    _batchKey = value;
                    RaisePropertyChanged("BatchKey");
                    return;
                }

                SetStringValue("BatchKey", value);
            }
        }
        
        /// <summary>
        /// Called through RealmHelper.CreateInstance; every field stays at its default.
        /// </summary>
        [Preserve]
        public AssignedStudent()
        {
        }

        /// <summary>
        /// Builds an unmanaged instance, so each assignment below only sets a backing field. The
        /// Student and User links stay null.
        /// </summary>
        public AssignedStudent(Guid studentCaseId, Guid portalUserId, string firstName, string lastName,
            string studentCode, string batchKey)
        {
            StudentCaseId = studentCaseId.ToString();
            FirstName = firstName;
            LastName = lastName;
            StudentCode = studentCode;
            BatchKey = batchKey;
            PortalUserId = portalUserId.ToString();
            // The key is the two Guid strings joined with no separator. Each is in the standard
            // 36-character hyphenated form, giving 72 characters, and the same case and portal
            // user always produce the same key.
            StudentUserId = string.Format("{0}{1}", studentCaseId, portalUserId.ToString()).Trim();
        }

        /// <summary>
        /// Returns StudentCode when it is neither null nor empty, otherwise "LastName, FirstName".
        /// For example, an empty code with LastName "B" and FirstName "A" gives "B, A". If both
        /// names are null the result is ", ".
        /// </summary>
        public string StudentNameOrCode()
        {
            if (!string.IsNullOrEmpty(StudentCode))
            {
                return StudentCode;
            }

            return LastName + ", " + FirstName;
        }
        
        /// <summary>
        /// Helper that Realm finds through the Woven attribute and uses to create and populate
        /// instances of this type.
        /// </summary>
        private class RealmHelper : IRealmObjectHelper
        {
            [Preserve]
            public RealmHelper()
            {
            }

            public RealmObject CreateInstance() => new AssignedStudent();

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                var typedInstance = (AssignedStudent)instance;
                if (!skipDefaults || typedInstance._studentCaseId != default)
                {
                    typedInstance.StudentCaseId = typedInstance._studentCaseId;
                }

                // Each linked object is added to the same Realm, with the same update flag, before
                // its link is written. The link itself is written even when null, whatever
                // skipDefaults says.
                if (typedInstance._student != null)
                {
                    typedInstance.Realm.Add(typedInstance._student, update);
                }

                typedInstance.Student = typedInstance._student;
                if (!skipDefaults || typedInstance._portalUserId != default)
                {
                    typedInstance.PortalUserId = typedInstance._portalUserId;
                }

                // User follows the same order as Student: add the object first, then write the
                // link.
                if (typedInstance._user != null)
                {
                    typedInstance.Realm.Add(typedInstance._user, update);
                }

                typedInstance.User = typedInstance._user;
                if (!skipDefaults || typedInstance._firstName != default)
                {
                    typedInstance.FirstName = typedInstance._firstName;
                }

                if (!skipDefaults || typedInstance._lastName != default)
                {
                    typedInstance.LastName = typedInstance._lastName;
                }

                if (!skipDefaults || typedInstance._studentCode != default)
                {
                    typedInstance.StudentCode = typedInstance._studentCode;
                }

                if (!skipDefaults || typedInstance._batchKey != default)
                {
                    typedInstance.BatchKey = typedInstance._batchKey;
                }

            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var typedInstance = (AssignedStudent)instance;
                value = typedInstance.StudentUserId;
                return true;
            }
        }
    }
}
