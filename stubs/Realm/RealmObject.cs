// Stand-in for Realm's RealmObject: plain subclasses keep their own state; woven subclasses (the ones marked
// [Woven]) keep it, once managed, in a row shared by every managed instance of that key.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Realms.Weaving;

namespace Realms
{
    public abstract class RealmObject : INotifyPropertyChanged
    {
        static readonly ConcurrentDictionary<Type, IRealmObjectHelper> Helpers = new ConcurrentDictionary<Type, IRealmObjectHelper>();
        static readonly ConcurrentDictionary<Type, PropertyInfo> Keys = new ConcurrentDictionary<Type, PropertyInfo>();
        static readonly ConcurrentDictionary<Type, PropertyInfo[]> Plain = new ConcurrentDictionary<Type, PropertyInfo[]>();

        internal Dictionary<string, object> Row;
        internal Realm.Store Store;

        protected RealmObject()
        {
            // Realm fills the get-only lists of a model class; do the same for plain subclasses.
            foreach (var property in PlainProperties(GetType()).Where(p => !p.CanWrite && IsList(p.PropertyType)))
            {
                var field = property.DeclaringType.GetField($"<{property.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null && field.GetValue(this) == null)
                    field.SetValue(this, Activator.CreateInstance(typeof(List<>).MakeGenericType(property.PropertyType.GetGenericArguments())));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsManaged { get; private set; }

        public Realm Realm { get; private set; }

        internal void Manage(Realm realm, Realm.Store store, Dictionary<string, object> row)
        {
            Realm = realm;
            Store = store;
            Row = row;
            IsManaged = true;
        }

        protected void RaisePropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        T Get<T>(string name) => Row.TryGetValue(name, out var value) && value != null ? (T)value : default;

        void Set(string name, object value)
        {
            Row[name] = value;
            // Only this instance's subscribers hear of the change, not other managed instances
            // sharing the row, whereas Realm notifies every instance of the changed object.
            RaisePropertyChanged(name);
        }

        protected string GetStringValue(string name) => Get<string>(name);
        protected void SetStringValue(string name, string value) => Set(name, value);
        /// <summary>
        /// This is the same as SetStringValue here, whereas Realm throws when the primary key of a
        /// managed object is changed.
        /// </summary>
        protected void SetStringValueUnique(string name, string value) => Set(name, value);
        protected bool GetBooleanValue(string name) => Get<bool>(name);
        protected void SetBooleanValue(string name, bool value) => Set(name, value);
        protected DateTimeOffset GetDateTimeOffsetValue(string name) => Get<DateTimeOffset>(name);
        protected void SetDateTimeOffsetValue(string name, DateTimeOffset value) => Set(name, value);
        protected DateTimeOffset? GetNullableDateTimeOffsetValue(string name) => Get<DateTimeOffset?>(name);
        protected void SetNullableDateTimeOffsetValue(string name, DateTimeOffset? value) => Set(name, value);
        protected double? GetNullableDoubleValue(string name) => Get<double?>(name);
        protected void SetNullableDoubleValue(string name, double? value) => Set(name, value);
        protected RealmInteger<T> GetRealmIntegerValue<T>(string name) where T : struct => Get<T>(name);
        protected void SetRealmIntegerValue<T>(string name, RealmInteger<T> value) where T : struct => Set(name, value.Value);
        protected RealmInteger<T>? GetNullableRealmIntegerValue<T>(string name) where T : struct =>
            Row.TryGetValue(name, out var value) && value != null ? new RealmInteger<T>((T)value) : (RealmInteger<T>?)null;
        protected void SetNullableRealmIntegerValue<T>(string name, RealmInteger<T>? value) where T : struct => Set(name, value?.Value);

        protected T GetObjectValue<T>(string name) where T : RealmObject => Get<T>(name);

        protected void SetObjectValue<T>(string name, T value) where T : RealmObject =>
            Set(name, value == null || value.IsManaged ? value : Realm.Add(value, true));

        protected IList<T> GetListValue<T>(string name)
        {
            if (!Row.TryGetValue(name, out var list) || list == null) Row[name] = list = new List<T>();
            return (IList<T>)list;
        }

        internal static IRealmObjectHelper HelperOf(Type type) => Helpers.GetOrAdd(type, t =>
            t.GetCustomAttribute<WovenAttribute>() is WovenAttribute woven ? (IRealmObjectHelper)Activator.CreateInstance(woven.HelperType, true) : null);

        internal static PropertyInfo KeyProperty(Type type) => Keys.GetOrAdd(type, t =>
            t.GetProperties(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(p => p.GetCustomAttribute<PrimaryKeyAttribute>() != null));

        /// <summary>The stored properties: public, readable, not [Ignored], and not the ones RealmObject declares.</summary>
        internal static PropertyInfo[] PlainProperties(Type type) => Plain.GetOrAdd(type, t =>
            t.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.DeclaringType != typeof(RealmObject) && p.CanRead && p.GetIndexParameters().Length == 0
                            && p.GetCustomAttribute<IgnoredAttribute>() == null && (p.CanWrite || IsList(p.PropertyType)))
                .ToArray());

        static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IList<>);
    }

    /// <summary>
    /// This only wraps and converts the value, whereas Realm's RealmInteger also offers Increment
    /// and Decrement for counters.
    /// </summary>
    public struct RealmInteger<T> where T : struct
    {
        public RealmInteger(T value) { Value = value; }
        public T Value { get; }
        public static implicit operator T(RealmInteger<T> integer) => integer.Value;
        public static implicit operator RealmInteger<T>(T value) => new RealmInteger<T>(value);
    }
}
