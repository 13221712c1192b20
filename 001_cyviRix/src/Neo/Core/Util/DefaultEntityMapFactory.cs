using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Neo.Core.Util
{
    /// <summary>Builds each entity class's map once and finds a map by class or by table name.</summary>
    public class DefaultEntityMapFactory : IEntityMapFactory
    {
        public static readonly DefaultEntityMapFactory SharedInstance = new DefaultEntityMapFactory();

        readonly ConcurrentDictionary<Type, IEntityMap> maps = new ConcurrentDictionary<Type, IEntityMap>();
        readonly ConcurrentDictionary<string, Type> typesByTable = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Raised when a save changed tables whose maps are cached.</summary>
        public static event EventHandler<CachedEntityMapEventArgs> CachedEntityMapChanged;

        /// <summary>Set when the process keeps cached tables (replication cache); maps here keep no cache.</summary>
        public static bool UsesCache { get; set; }

        /// <summary>Builds the maps of every entity class loaded now, so tables are known by name from the start.</summary>
        public static void Register()
        {
            foreach (var type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes))
                if (!type.IsAbstract && typeof(EntityObject).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    SharedInstance.GetMap(type);
                    SharedInstance.typesByTable[type.Name] = type;
                }
        }

        public static void OnCachedEntityMapChanged(CacheTableInfo[] tables)
        {
            var handler = CachedEntityMapChanged;
            if (handler != null)
                handler(SharedInstance, new CachedEntityMapEventArgs(tables));
        }

        public class CachedEntityMapEventArgs : EventArgs
        {
            public CachedEntityMapEventArgs(CacheTableInfo[] tables) { Tables = tables; }
            public CacheTableInfo[] Tables { get; private set; }
        }

        /// <summary>A cached table a save changed.</summary>
        public class CacheTableInfo
        {
            public string TableName { get; set; }
            public bool HasDeletedRows { get; set; }
        }

        public IEntityMap GetMap(Type type)
        {
            return maps.GetOrAdd(type, t => new EntityMap(t));
        }

        public IEntityMap GetMap(Type type, bool throwIfMissing)
        {
            return GetMap(type);
        }

        public IEntityMap GetMap(string tableName)
        {
            var type = typesByTable.GetOrAdd(tableName, FindType);
            if (type == null)
            {
                typesByTable.TryRemove(tableName, out type);
                throw new NeoException("No entity class for table " + tableName);
            }
            return GetMap(type);
        }

        /// <summary>The map of the table's entity class; null for a table no class maps, unless throwIfMissing.</summary>
        public IEntityMap GetMap(string tableName, bool throwIfMissing)
        {
            if (throwIfMissing)
            {
                return GetMap(tableName);
            }
            var type = typesByTable.GetOrAdd(tableName, FindType);
            if (type == null)
            {
                typesByTable.TryRemove(tableName, out type);
                return null;
            }
            return GetMap(type);
        }

        public ICollection<IEntityMap> GetAllMaps()
        {
            return maps.Values.ToList();
        }

        public IEntityObjectList<T> CreateEntityList<T>()
        {
            return new EntityObjectList<T>();
        }

        /// <summary>A list holding the given objects, in their order.</summary>
        public IEntityObjectList<T> CreateEntityList<T>(IEnumerable<T> items)
        {
            return new EntityObjectList<T>(items);
        }

        internal static bool IsEntityName(string name)
        {
            Type type;
            return SharedInstance.typesByTable.TryGetValue(name, out type) && type != null || FindType(name) != null;
        }

        static Type FindType(string tableName)
        {
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
                .FirstOrDefault(t => t.Name == tableName && !t.IsAbstract && typeof(EntityObject).IsAssignableFrom(t));
        }

        static IEnumerable<Type> LoadableTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
