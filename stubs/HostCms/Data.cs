// Stand-in for the host CMS data layer (EPiServer.Data, EPiServer.Data.Dynamic, EPiServer.Data.Cache):
// an in-memory dynamic data store keyed by identity, a named-lock executor and a plain cache.
using System.Collections.Concurrent;

namespace EPiServer.Data
{
    public class Identity : IEquatable<Identity>
    {
        public Guid ExternalId { get; set; }
        public static Identity NewIdentity() => new() { ExternalId = Guid.NewGuid() };
        public static Identity NewIdentity(Guid id) => new() { ExternalId = id };
        public bool Equals(Identity other) => other is not null && other.ExternalId == ExternalId;
        public override bool Equals(object obj) => Equals(obj as Identity);
        public override int GetHashCode() => ExternalId.GetHashCode();
        public override string ToString() => ExternalId.ToString();
    }

    public interface IDatabaseExecutor
    {
        T ExecuteLocked<T>(string lockName, Func<T> action);
    }

    /// <summary>Runs each action under a process-wide lock of the given name.</summary>
    public class InMemoryDatabaseExecutor : IDatabaseExecutor
    {
        private readonly ConcurrentDictionary<string, object> _locks = new();
        public T ExecuteLocked<T>(string lockName, Func<T> action)
        {
            lock (_locks.GetOrAdd(lockName, _ => new object())) return action();
        }
    }
}

namespace EPiServer.Data.Cache
{
    public class CacheProvider
    {
        private readonly ConcurrentDictionary<string, object> _items = new();
        public object Get(string key) => _items.TryGetValue(key, out var value) ? value : null;
        public void Insert(string key, object value) => _items[key] = value;
        public void Remove(string key) => _items.TryRemove(key, out _);
    }
}

namespace EPiServer.Data.Dynamic
{
    public interface IDynamicData
    {
        Identity Id { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class EPiServerDataStoreAttribute : Attribute
    {
        public bool AutomaticallyCreateStore { get; set; }
        public bool AutomaticallyRemapStore { get; set; }
        public string StoreName { get; set; }
    }

    public class PropertyBag : Dictionary<string, object> { }

    public class DynamicDataStore
    {
        private readonly ConcurrentDictionary<Identity, object> _rows = new();
        public DynamicDataStore(string name) { Name = name; }
        public string Name { get; }

        /// <summary>
        /// Copies the matching rows into a list at the call, so the query never sees later saves,
        /// whereas in the Dynamic Data Store the LINQ query is translated and runs against the
        /// database when enumerated.
        /// </summary>
        public IQueryable<T> Items<T>() => _rows.Values.OfType<T>().ToList().AsQueryable();

        public Identity Save(object value)
        {
            var id = (value as IDynamicData)?.Id ?? Identity.NewIdentity();
            if (value is IDynamicData data) data.Id = id;
            _rows[id] = value;
            return id;
        }

        public Identity Save(object value, Identity id)
        {
            if (value is IDynamicData data) data.Id = id;
            _rows[id] = value;
            return id;
        }

        public T Load<T>(Identity id) => _rows.TryGetValue(id, out var value) && value is T typed ? typed : default;

        public PropertyBag LoadAsPropertyBag(Identity id)
        {
            if (!_rows.TryGetValue(id, out var value)) return null;
            if (value is PropertyBag bag) return bag;
            var result = new PropertyBag();
            foreach (var p in value.GetType().GetProperties()) result[p.Name] = p.GetValue(value);
            return result;
        }

        public void Delete(Identity id) => _rows.TryRemove(id, out _);
    }

    public class DynamicDataStoreFactory
    {
        private static readonly ConcurrentDictionary<string, DynamicDataStore> Stores = new();
        public static DynamicDataStoreFactory Instance { get; } = new();
        public DynamicDataStore GetStore(string name) => Stores.TryGetValue(name, out var store) ? store : null;
        public DynamicDataStore GetStore(Type type) => GetStore(type.FullName);
        /// <summary>
        /// The mappings argument is ignored here, whereas the Dynamic Data Store uses it to define
        /// the store's columns.
        /// </summary>
        public DynamicDataStore CreateStore(string name, IDictionary<string, Type> mappings) => Stores.GetOrAdd(name, n => new DynamicDataStore(n));
        public DynamicDataStore CreateStore(Type type) => Stores.GetOrAdd(type.FullName, n => new DynamicDataStore(n));
    }

    public static class DynamicDataStoreExtensions
    {
        public static DynamicDataStore GetOrCreateStore(this Type type) => DynamicDataStoreFactory.Instance.CreateStore(type);
    }
}
