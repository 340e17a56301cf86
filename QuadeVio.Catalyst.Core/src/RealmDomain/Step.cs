/*
 * Defines a Realm-stored step record with string ids built from Guids, a linked Target, an
 * optional order, a name, SD and two flags. Each property reads and writes its private field while
 * the object is unmanaged, raising a change notice on each write. Once the object is managed, the
 * property goes to the Realm store instead. The nested helper creates blank instances, copies the
 * private field values into the store and reports StepId as the primary key.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    [Preserve(AllMembers = true)]
    [Woven(typeof(RealmHelper))]
    public class Step : RealmObject
    {
        string _StepId;
        string _TargetId;
        Target _Target;
        int? _DisplayOrder;
        string _Name;
        string _SD;
        bool _Enabled;
        bool _IsDeleted;

        /// <summary>
        /// Guids are kept as their default ToString text. Assignments go through the property
        /// setters, so on a new unmanaged object each one raises a change notice.
        /// </summary>
        public Step(Guid stepId, Guid targetId, int? displayOrder, string name, string sd, bool enabled, bool isDeleted)
        {
            StepId = stepId.ToString();
            TargetId = targetId.ToString();
            DisplayOrder = displayOrder;
            Name = name;
            SD = sd;
            Enabled = enabled;
            IsDeleted = isDeleted;
        }

        /// <summary>
        /// Leaves strings and Target null, DisplayOrder null and both flags false. The helper's
        /// CreateInstance uses this constructor.
        /// </summary>
        [Preserve]
        public Step() : base()
        {
        }

        [PrimaryKey]
        [Preserve]
        [WovenProperty]
        public string StepId
        {
            get => IsManaged ? GetStringValue(nameof(StepId)) : _StepId;
            // As the primary key, the managed path uses the unique-value setter rather than
            // SetStringValue. CopyToRealm never copies this field; the key comes from
            // TryGetPrimaryKeyValue.
            set { if (!IsManaged) { _StepId = value; RaisePropertyChanged(nameof(StepId)); } else SetStringValueUnique(nameof(StepId), value); }
        }

        [Preserve]
        [WovenProperty]
        public string TargetId
        {
            get => IsManaged ? GetStringValue(nameof(TargetId)) : _TargetId;
            set { if (!IsManaged) { _TargetId = value; RaisePropertyChanged(nameof(TargetId)); } else SetStringValue(nameof(TargetId), value); }
        }

        [Preserve]
        [WovenProperty]
        public Target Target
        {
            // Stored as a link to a Target object. TargetId is a separate string, and nothing in
            // this class keeps the two in step.
            get => IsManaged ? GetObjectValue<Target>(nameof(Target)) : _Target;
            set { if (!IsManaged) { _Target = value; RaisePropertyChanged(nameof(Target)); } else SetObjectValue<Target>(nameof(Target), value); }
        }

        [Preserve]
        [WovenProperty]
        public int? DisplayOrder
        {
            // Null survives the store round trip, so an unset order stays distinct from 0.
            get => IsManaged ? (int?)GetNullableRealmIntegerValue<int>(nameof(DisplayOrder)) : _DisplayOrder;
            set { if (!IsManaged) { _DisplayOrder = value; RaisePropertyChanged(nameof(DisplayOrder)); } else SetNullableRealmIntegerValue<int>(nameof(DisplayOrder), value); }
        }

        [Preserve]
        [WovenProperty]
        public string Name
        {
            get => IsManaged ? GetStringValue(nameof(Name)) : _Name;
            set { if (!IsManaged) { _Name = value; RaisePropertyChanged(nameof(Name)); } else SetStringValue(nameof(Name), value); }
        }

        [Preserve]
        [WovenProperty]
        public string SD
        {
            get => IsManaged ? GetStringValue(nameof(SD)) : _SD;
            set { if (!IsManaged) { _SD = value; RaisePropertyChanged(nameof(SD)); } else SetStringValue(nameof(SD), value); }
        }

        [Preserve]
        [WovenProperty]
        public bool Enabled
        {
            get => IsManaged ? GetBooleanValue(nameof(Enabled)) : _Enabled;
            set { if (!IsManaged) { _Enabled = value; RaisePropertyChanged(nameof(Enabled)); } else SetBooleanValue(nameof(Enabled), value); }
        }

        /// <summary>
        /// The index speeds store queries that filter on this flag.
        /// </summary>
        [Indexed]
        [Preserve]
        [WovenProperty]
        public bool IsDeleted
        {
            get => IsManaged ? GetBooleanValue(nameof(IsDeleted)) : _IsDeleted;
            set { if (!IsManaged) { _IsDeleted = value; RaisePropertyChanged(nameof(IsDeleted)); } else SetBooleanValue(nameof(IsDeleted), value); }
        }

        class RealmHelper : Realms.Weaving.IRealmObjectHelper
        {
            [Preserve]
            public RealmHelper()
            {
            }

            public RealmObject CreateInstance() => new Step();

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                // The setters below see a managed object and write to the store, while the private
                // fields still hold the values set before it was attached.
                var typedInstance = (Step)instance;
                // With skipDefaults true, null strings and false flags are not written. For
                // example, with _Name null the stored Name is left as it was.
                if (!skipDefaults || typedInstance._TargetId != null) typedInstance.TargetId = typedInstance._TargetId;
                // The linked Target is added first, passing the update flag through, so the link
                // assignment below refers to an object in the same Realm.
                if (typedInstance._Target != null) typedInstance.Realm.Add(typedInstance._Target, update);
                // Target and DisplayOrder are written without the skipDefaults check, so a null
                // value here clears the stored one.
                typedInstance.Target = typedInstance._Target;
                typedInstance.DisplayOrder = typedInstance._DisplayOrder;
                if (!skipDefaults || typedInstance._Name != null) typedInstance.Name = typedInstance._Name;
                if (!skipDefaults || typedInstance._SD != null) typedInstance.SD = typedInstance._SD;
                if (!skipDefaults || typedInstance._Enabled != default) typedInstance.Enabled = typedInstance._Enabled;
                if (!skipDefaults || typedInstance._IsDeleted != default) typedInstance.IsDeleted = typedInstance._IsDeleted;
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var typedInstance = (Step)instance;
                // Always reports success, even when StepId is null.
                value = typedInstance.StepId;
                return true;
            }
        }
    }
}
