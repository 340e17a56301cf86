/*
 * Defines a form record stored in Realm that belongs to an organization. It holds a name, a
 * last-updated time, soft-delete and published flags, and a list of security-group strings. The
 * scalar properties switch between backing fields and Realm accessors on IsManaged. The list is
 * created lazily and has no setter, so callers edit its contents rather than replace it.
 * RealmHelper copies the fields and list items into the stored object when it is added, and it
 * supplies FormId as the primary key.
 */
using Realms;
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.RealmDomain.FormBuilder
{
    [Preserve(true, false)]
    [Woven(typeof(Forms.RealmHelper))]
    public class Forms : RealmObject
    {
        private string _FormId;
        private string _OrganizationId;
        private Organization _Organization;
        private string _Name;
        private DateTimeOffset _DateLastUpdated;
        private bool _IsDeleted;
        private bool _IsPublished;
        /// <summary>
        /// Holds a plain List while the object is unmanaged, and the realm-backed list after the
        /// first managed read. CopyToRealm nulls this field so that the next read fetches the realm
        /// list.
        /// </summary>
        private IList<string> _SecurityGroups;

        /// <summary>
        /// SecurityGroups is not touched here: it starts null and becomes an empty list on its
        /// first read.
        /// </summary>
        public Forms(Guid formId, Guid organizationId, string name, DateTimeOffset dateLastUpdated,
            bool isDeleted, bool isPublished)
        {
            FormId = formId.ToString();
            OrganizationId = organizationId.ToString();
            Name = name;
            DateLastUpdated = dateLastUpdated;
            IsDeleted = isDeleted;
            IsPublished = isPublished;
        }

        [Preserve]
        public Forms()
        {
        }

        [PrimaryKey]
        [Preserve]
        [WovenProperty]
        public string FormId
        {
            get => IsManaged ? GetStringValue(nameof(FormId)) : _FormId;
            // This is the primary key, set with SetStringValueUnique while managed and not copied
            // by CopyToRealm.
            set { if (!IsManaged) { _FormId = value; RaisePropertyChanged(nameof(FormId)); } else { SetStringValueUnique(nameof(FormId), value); } }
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
        public Organization Organization
        {
            get => IsManaged ? GetObjectValue<Organization>(nameof(Organization)) : _Organization;
            set { if (!IsManaged) { _Organization = value; RaisePropertyChanged(nameof(Organization)); } else { SetObjectValue<Organization>(nameof(Organization), value); } }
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
        public DateTimeOffset DateLastUpdated
        {
            get => IsManaged ? GetDateTimeOffsetValue(nameof(DateLastUpdated)) : _DateLastUpdated;
            set { if (!IsManaged) { _DateLastUpdated = value; RaisePropertyChanged(nameof(DateLastUpdated)); } else { SetDateTimeOffsetValue(nameof(DateLastUpdated), value); } }
        }

        [Indexed]
        [Preserve]
        [WovenProperty]
        public bool IsDeleted
        {
            get => IsManaged ? GetBooleanValue(nameof(IsDeleted)) : _IsDeleted;
            set { if (!IsManaged) { _IsDeleted = value; RaisePropertyChanged(nameof(IsDeleted)); } else { SetBooleanValue(nameof(IsDeleted), value); } }
        }

        [Preserve]
        [WovenProperty]
        public bool IsPublished
        {
            get => IsManaged ? GetBooleanValue(nameof(IsPublished)) : _IsPublished;
            set { if (!IsManaged) { _IsPublished = value; RaisePropertyChanged(nameof(IsPublished)); } else { SetBooleanValue(nameof(IsPublished), value); } }
        }

        [Preserve]
        [WovenProperty]
        public IList<string> SecurityGroups
        {
            // On the first read, a managed object caches the realm list, while an unmanaged one
            // creates an empty List. Reading the property before the object is added therefore
            // makes the field non-null even when it has no items.
            get { if (_SecurityGroups == null) { var temp = this; if (IsManaged) { temp._SecurityGroups = GetListValue<string>(nameof(SecurityGroups)); } else { temp._SecurityGroups = new List<string>(); } } return _SecurityGroups; }
        }

        private class RealmHelper : Realms.Weaving.IRealmObjectHelper
        {
            [Preserve]
            public RealmHelper()
            {
            }

            public RealmObject CreateInstance() => new Forms();

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                var typedInstance = (Forms)instance;
                if (!skipDefaults || typedInstance._OrganizationId != null) { typedInstance.OrganizationId = typedInstance._OrganizationId; }
                // A non-null Organization is added to the same realm with the same update flag
                // before the link is set. A null value clears the link regardless of skipDefaults.
                if (typedInstance._Organization != null) { instance.Realm.Add(typedInstance._Organization, update); }
                typedInstance.Organization = typedInstance._Organization;
                if (!skipDefaults || typedInstance._Name != null) { typedInstance.Name = typedInstance._Name; }
                // DateLastUpdated has no default check and is always written.
                typedInstance.DateLastUpdated = typedInstance._DateLastUpdated;
                if (!skipDefaults || typedInstance._IsDeleted != false) { typedInstance.IsDeleted = typedInstance._IsDeleted; }
                if (!skipDefaults || typedInstance._IsPublished != false) { typedInstance.IsPublished = typedInstance._IsPublished; }
                // This block is skipped only when skipDefaults is true and the field is null.
                // Otherwise the unmanaged list is kept in a local and the field is cleared, so
                // that the SecurityGroups reads below return the realm list rather than the old
                // one.
                if (!skipDefaults || typedInstance._SecurityGroups != null)
                {
                    var _SecurityGroups = typedInstance._SecurityGroups;
                    typedInstance._SecurityGroups = null;
                    // Without skipDefaults the realm list is emptied first, so ["a","b"] leaves
                    // exactly a then b. With skipDefaults the items are appended to whatever the
                    // realm list already holds.
                    if (!(skipDefaults)) { typedInstance.SecurityGroups.Clear(); }
                    if (_SecurityGroups != null) { for (var i = 0; i < _SecurityGroups.Count; i++) { typedInstance.SecurityGroups.Add(_SecurityGroups[i]); } }
                }
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var typedInstance = (Forms)instance;
                // Exposes FormId through the property and always reports true.
                value = typedInstance.FormId;
                return true;
            }
        }
    }
}
