// Stand-in for the Realm object database (not served here): an in-memory object store with the members
// the app calls. One store per configuration path, shared by every Realm instance opened on it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Realms.Weaving;

namespace Realms
{
    public class RealmConfigurationBase
    {
        public string DatabasePath { get; set; }
        public byte[] EncryptionKey { get; set; }
        public ulong SchemaVersion { get; set; }
    }

    public class RealmConfiguration : RealmConfigurationBase
    {
        public RealmConfiguration(string path) { DatabasePath = path; }
    }

    public sealed class Realm : IDisposable
    {
        static readonly ConcurrentDictionary<string, Store> Stores = new ConcurrentDictionary<string, Store>();
        readonly Store store;

        Realm(Store store) { this.store = store; }

        /// <summary>
        /// EncryptionKey and SchemaVersion are never read, so any key opens the store and no
        /// migration runs, whereas Realm encrypts the file with the key and checks the schema
        /// version.
        /// </summary>
        public static Realm GetInstance(RealmConfigurationBase config) =>
            new Realm(Stores.GetOrAdd(config.DatabasePath ?? "default.realm", _ => new Store()));

        public IQueryable<T> All<T>() where T : RealmObject
        {
            // The list is a copy taken under the lock, so later writes don't show in it, whereas
            // Realm's results are live.
            lock (store) return store.Objects(typeof(T)).Cast<T>().ToList().AsQueryable();
        }

        public T Find<T>(string primaryKey) where T : RealmObject => FindByKey<T>(primaryKey);

        public T Find<T>(long? primaryKey) where T : RealmObject => FindByKey<T>(primaryKey);

        T FindByKey<T>(object key) where T : RealmObject
        {
            if (key == null) return null;
            lock (store) return store.Keyed(typeof(T)).TryGetValue(key, out var found) ? (T)found : null;
        }

        public void Write(Action action)
        {
            // This is only a lock, not a transaction: changes made before an exception are kept,
            // whereas Realm rolls them back.
            lock (store) action();
        }

        public T Write<T>(Func<T> function)
        {
            lock (store) return function();
        }

        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            // This works outside Write too, whereas Realm throws when Add is called outside a
            // write transaction.
            lock (store) return (T)AddObject(obj, update);
        }

        RealmObject AddObject(RealmObject obj, bool update)
        {
            if (obj.IsManaged && obj.Store == store) return obj;
            var type = obj.GetType();
            var helper = RealmObject.HelperOf(type);
            object key = null;
            if (helper != null) helper.TryGetPrimaryKeyValue(obj, out key);
            else key = RealmObject.KeyProperty(type)?.GetValue(obj);
            var keyName = RealmObject.KeyProperty(type)?.Name;
            RealmObject existing = null;
            if (key != null && store.Keyed(type).TryGetValue(key, out existing) && !update)
                throw new InvalidOperationException($"An object of type {type.Name} with the key {key} is already stored.");
            if (helper != null)
            {
                obj.Manage(this, store, existing?.Row ?? new Dictionary<string, object>());
                if (keyName != null) obj.Row[keyName] = key;
                helper.CopyToRealm(obj, update, false);
                if (existing != null) return obj;
            }
            else if (existing != null)
            {
                CopyPlain(obj, existing, update);
                return existing;
            }
            else
            {
                obj.Manage(this, store, null);
                AddRelated(obj, update);
            }
            store.Objects(type).Add(obj);
            if (key != null) store.Keyed(type)[key] = obj;
            return obj;
        }

        void AddRelated(RealmObject obj, bool update)
        {
            foreach (var property in RealmObject.PlainProperties(obj.GetType()))
            {
                var value = property.GetValue(obj);
                if (value is RealmObject related && !related.IsManaged && property.CanWrite)
                    property.SetValue(obj, AddObject(related, true));
                else if (value is IList list && !(value is Array))
                    for (var i = 0; i < list.Count; i++)
                        if (list[i] is RealmObject item && !item.IsManaged) list[i] = AddObject(item, true);
            }
        }

        void CopyPlain(RealmObject from, RealmObject to, bool update)
        {
            foreach (var property in RealmObject.PlainProperties(from.GetType()))
            {
                var value = property.GetValue(from);
                if (value is RealmObject related && !related.IsManaged) value = AddObject(related, update);
                if (property.CanWrite) property.SetValue(to, value);
                else if (value is IList source && property.GetValue(to) is IList target && !ReferenceEquals(source, target))
                {
                    var items = source.Cast<object>().ToList();
                    target.Clear();
                    foreach (var item in items) target.Add(item is RealmObject r && !r.IsManaged ? AddObject(r, update) : item);
                }
            }
        }

        public void Remove(RealmObject obj)
        {
            if (obj == null) return;
            lock (store)
            {
                var type = obj.GetType();
                var stored = obj;
                var key = RealmObject.KeyProperty(type)?.GetValue(obj);
                if (key != null && store.Keyed(type).TryGetValue(key, out var found))
                {
                    stored = found;
                    store.Keyed(type).Remove(key);
                }
                store.Objects(type).RemoveAll(o => ReferenceEquals(o, stored) || ReferenceEquals(o, obj));
            }
        }

        public void RemoveAll<T>() where T : RealmObject
        {
            lock (store)
            {
                store.Objects(typeof(T)).Clear();
                store.Keyed(typeof(T)).Clear();
            }
        }

        public void Dispose() { }

        internal sealed class Store
        {
            readonly Dictionary<Type, List<RealmObject>> objects = new Dictionary<Type, List<RealmObject>>();
            readonly Dictionary<Type, Dictionary<object, RealmObject>> keyed = new Dictionary<Type, Dictionary<object, RealmObject>>();

            public List<RealmObject> Objects(Type type) =>
                objects.TryGetValue(type, out var list) ? list : objects[type] = new List<RealmObject>();

            public Dictionary<object, RealmObject> Keyed(Type type) =>
                keyed.TryGetValue(type, out var map) ? map : keyed[type] = new Dictionary<object, RealmObject>();
        }
    }
}
