/*
 * AuthenticationHistory is a record stored in Realm that holds an organization identifier and a
 * last-update timestamp under a string key. Its setters are protected internal, so code outside
 * this assembly and its subclasses can set values only through the constructor or UpdateLastDate.
 * When an unmanaged instance is added, the nested RealmHelper creates instances, supplies the Id
 * key and copies the backing fields into storage.
 */
using System;
using Realms;
using Realms.Weaving;
using Realms.Schema;

namespace QuadeVio.Catalyst.RealmDomain
{
    [Preserve(AllMembers = true)]
    [Woven(typeof(AuthenticationHistory.RealmHelper))]
    public class AuthenticationHistory : RealmObject
    {
        private string _id;
        private string _organizationId;
        private DateTimeOffset _lastUpdateDate;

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
            // Writes on a managed object go through SetStringValueUnique, the accessor used here
            // for the primary key.
            protected internal set
            {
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
        public string OrganizationId
        {
            get
            {
                if (IsManaged)
                {
                    return GetStringValue("OrganizationId");
                }

                return _organizationId;
            }
            protected internal set
            {
                if (!IsManaged)
                {
                    _organizationId = value;
                    RaisePropertyChanged("OrganizationId");
                    return;
                }

                SetStringValue("OrganizationId", value);
            }
        }

        /// <summary>
        /// This is a value type with no null case, so CopyToRealm copies it with no skipDefaults
        /// check.
        /// </summary>
        [Preserve, WovenProperty]
        public DateTimeOffset LastUpdateDate
        {
            get
            {
                if (IsManaged)
                {
                    return GetDateTimeOffsetValue("LastUpdateDate");
                }

                return _lastUpdateDate;
            }
            protected internal set
            {
                if (!IsManaged)
                {
                    _lastUpdateDate = value;
                    RaisePropertyChanged("LastUpdateDate");
                    return;
                }

                SetDateTimeOffsetValue("LastUpdateDate", value);
            }
        }
        
        [Preserve]
        public AuthenticationHistory()
        {

        }
        
        /// <summary>
        /// Builds an unmanaged instance, storing both Guids as their string forms.
        /// </summary>
        public AuthenticationHistory(Guid id, Guid organizationId, DateTimeOffset lastUpdateDate)
        {
            Id = id.ToString();
            OrganizationId = organizationId.ToString();
            LastUpdateDate = lastUpdateDate;
        }
        

        /// <summary>
        /// Sets the timestamp to the current local time with its offset. On a managed object, Realm
        /// requires this write to run inside a write transaction.
        /// </summary>
        public void UpdateLastDate()
        {
            LastUpdateDate = DateTimeOffset.Now;
        }
        
        private class RealmHelper : IRealmObjectHelper
        {
            [Preserve]
            public RealmHelper()
            {
            }

            public RealmObject CreateInstance() => new AuthenticationHistory();

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                var typedInstance = (AuthenticationHistory)instance;
                if (!skipDefaults || typedInstance._organizationId != default)
                {
                    typedInstance.OrganizationId = typedInstance._organizationId;
                }

                typedInstance.LastUpdateDate = typedInstance._lastUpdateDate;

            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var typedInstance = (AuthenticationHistory)instance;
                value = typedInstance.Id;
                return true;
            }
        }
    }
}
