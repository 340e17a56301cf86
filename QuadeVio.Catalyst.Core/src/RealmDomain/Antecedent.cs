/*
 * Antecedent is a record stored in Realm. It holds a name and a definition tied to a student case,
 * plus deleted and archived flags. While the object is unmanaged, each property reads and writes
 * its private backing field; once the object belongs to a Realm, the property goes through the
 * Realm accessors instead. When an unmanaged instance is added, Realm uses the nested RealmHelper,
 * named in the Woven attribute, to create instances, read the primary key and copy the backing
 * fields into storage.
 */
namespace QuadeVio.Catalyst.RealmDomain
{
    using System;
    using Realms;
    using Realms.Weaving;
    using Realms.Schema;

    [Preserve(AllMembers = true)]
    [Woven(typeof(Antecedent.RealmHelper))]
    public class Antecedent : RealmObject
    {
        /// <summary>
        /// These backing fields hold values only while the object is unmanaged. After it is added
        /// to a Realm the getters ignore them, and CopyToRealm has already moved their values into
        /// storage.
        /// </summary>
        private string _id;
        private string _studentCaseId;
        private Student _student;
        private string _name;
        private string _definition;
        private bool _isDeleted;
        private bool _archived;

        /// <summary>
        /// Primary key. The Guid constructor fills it with the standard hyphenated 36-character
        /// text form. Writes on a managed object go through SetStringValueUnique, the accessor used
        /// here for the primary-key property.
        /// </summary>
        [PrimaryKey, Preserve, WovenProperty]
        public string Id
        {
            get
            {
                if (IsManaged)
                {
                    return GetStringValue("Id");
                }

                return _id;
            }
            set
            {
                // On the unmanaged path the value is stored locally and the change notification is
                // raised by hand; on the managed path the value is handed to Realm.
                if (!IsManaged)
                {
                    _id = value;
                    RaisePropertyChanged("Id");
                    return;
                }

                SetStringValueUnique("Id", value);
            }
        }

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
        /// Link to another Realm object. While unmanaged it is a plain reference; CopyToRealm adds
        /// the referenced Student to the Realm before writing the link.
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

        [Preserve, WovenProperty]
        public string Name
        {
            get
            {
                if (IsManaged)
                {
                    return GetStringValue("Name");
                }

                return _name;
            }
            set
            {
                if (!IsManaged)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                    return;
                }

                SetStringValue("Name", value);
            }
        }

        [Preserve, WovenProperty]
        public string Definition
        {
            get
            {
                if (IsManaged)
                {
                    return GetStringValue("Definition");
                }

                return _definition;
            }
            set
            {
                if (!IsManaged)
                {
                    _definition = value;
                    RaisePropertyChanged("Definition");
                    return;
                }

                SetStringValue("Definition", value);
            }
        }

        /// <summary>
        /// Indexed, so Realm keeps an index for queries that filter on this flag.
        /// </summary>
        [Indexed, Preserve, WovenProperty]
        public bool IsDeleted
        {
            get
            {
                if (IsManaged)
                {
                    return GetBooleanValue("IsDeleted");
                }

                return _isDeleted;
            }
            set
            {
                if (!IsManaged)
                {
                    _isDeleted = value;
                    RaisePropertyChanged("IsDeleted");
                    return;
                }

                SetBooleanValue("IsDeleted", value);
            }
        }

        [Preserve, WovenProperty]
        public bool Archived
        {
            get
            {
                if (IsManaged)
                {
                    return GetBooleanValue("Archived");
                }

                return _archived;
            }
            set
            {
                if (!IsManaged)
                {
                    _archived = value;
                    RaisePropertyChanged("Archived");
                    return;
                }

                SetBooleanValue("Archived", value);
            }
        }


        /// <summary>
        /// Parameterless constructor that RealmHelper.CreateInstance calls; it leaves every field
        /// at its default.
        /// </summary>
        [Preserve]
        public Antecedent()
        {
        }

        /// <summary>
        /// Builds an unmanaged instance, so each setter below only writes a backing field. Student
        /// stays null unless it is set afterwards.
        /// </summary>
        public Antecedent(Guid id, Guid studentCaseId, string name, string definition, bool isDeleted, bool archived)
        {
            Id = id.ToString();
            StudentCaseId = studentCaseId.ToString();
            Name = name;
            Definition = definition;
            IsDeleted = isDeleted;
            Archived = archived;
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

            public RealmObject CreateInstance() => new Antecedent();

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                var typedInstance = (Antecedent)instance;
                if (!skipDefaults || typedInstance._studentCaseId != default)
                {
                    typedInstance.StudentCaseId = typedInstance._studentCaseId;
                }

                // The linked Student is added to the same Realm before the link is set, passing
                // the same update flag through.
                if (typedInstance._student != null)
                {
                    typedInstance.Realm.Add(typedInstance._student, update);
                }

                // The link is written even when it is null, whatever skipDefaults says.
                typedInstance.Student = typedInstance._student;
                if (!skipDefaults || typedInstance._name != default)
                {
                    typedInstance.Name = typedInstance._name;
                }

                if (!skipDefaults || typedInstance._definition != default)
                {
                    typedInstance.Definition = typedInstance._definition;
                }

                if (!skipDefaults || typedInstance._isDeleted != default)
                {
                    typedInstance.IsDeleted = typedInstance._isDeleted;
                }

                if (!skipDefaults || typedInstance._archived != default)
                {
                    typedInstance.Archived = typedInstance._archived;
                }

            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var typedInstance = (Antecedent)instance;
                value = typedInstance.Id;
                return true;
            }
        }
    }
}
