using cyviRix.Framework.Exceptions;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Util
{
    // Provides a mapping from an old (e.g. Source System) primary key value to
    //   a new (e.g. Target System) primary key value.
    public class EntityObjectPrimaryKeyMap
    {
        // [tableName][old primary key value]=new primary key value
        protected Dictionary<string, Dictionary<Guid, Guid>> map;

        public EntityObjectPrimaryKeyMap()
        {
            map = new Dictionary<string, Dictionary<Guid, Guid>>();
        }

        // Adds a value to the primary key map
        public void Add(string tableName, Guid oldPrimaryKey, Guid newPrimaryKey)
        {
            Dictionary<Guid, Guid> tableMap;
            // A table's inner map is created lazily on first use.
            if (map.TryGetValue(tableName, out tableMap) == false)
            {
                tableMap = new Dictionary<Guid, Guid>();
                map.Add(tableName, tableMap);
            }

            // Each old key may be mapped only once per table. The same old key under different
            // tables is allowed.
            if (tableMap.ContainsKey(oldPrimaryKey) == true)
            {
                throw new DuplicatePrimaryKeyException("The table " + tableName + " already has a map for the primary key " + oldPrimaryKey.ToString());
            }

            tableMap.Add(oldPrimaryKey, newPrimaryKey);
        }

        // Given a table name and previous primary key, returns the new primary key
        public Guid GetNewPrimaryKey(string tableName, Guid oldPrimaryKey)
        {
            Dictionary<Guid, Guid> tableMap;
            if (map.TryGetValue(tableName, out tableMap) == false)
            {
                // Return the original key, since the old key can be used in the new system.
                return oldPrimaryKey;
            }

            Guid newPrimaryKey;
            if (tableMap.TryGetValue(oldPrimaryKey, out newPrimaryKey) == false)
            {
                // Return the original key, since the old key can be used in the new system.
                return oldPrimaryKey;
            }

            return newPrimaryKey;
        }
    }
}
