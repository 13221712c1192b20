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

        public static void OnCachedEntityMapChanged(string[] tableNames)
        {
            var handler = CachedEntityMapChanged;
            if (handler != null)
                handler(SharedInstance, new CachedEntityMapEventArgs(tableNames));
        }

        public class CachedEntityMapEventArgs : EventArgs
        {
            public CachedEntityMapEventArgs(string[] tableNames) { TableNames = tableNames; }
            public string[] TableNames { get; private set; }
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

        public ICollection<IEntityMap> GetAllMaps()
        {
            return maps.Values.ToList();
        }

        public IEntityObjectList<T> CreateEntityList<T>()
        {
            return new EntityObjectList<T>();
        }

        static Type FindType(string tableName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                var found = types.FirstOrDefault(t => t.Name == tableName && !t.IsAbstract && typeof(EntityObject).IsAssignableFrom(t));
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
