using System;
using System.Linq;
using cyviRix.Framework.Interfaces;
using Neo.Core;
using Neo.Core.Util;

namespace cyviRix.Framework.Service
{
    /// <summary>
    /// Hands out the next external id (a table's readable number column, as EnsureExternalID names it) on the
    /// master: one above the highest the table holds. One id per call; the lock keeps two calls of the process apart.
    /// </summary>
    public class GetExternalId
    {
        private static readonly object _lock = new object();

        public object Start(IDBContext dbContext, string tableName, string externalIdColumn)
        {
            lock (_lock)
            {
                using (ObjectContext context = dbContext.GetObjectContext(GetType().ToString()))
                {
                    IEntityMap map = DefaultEntityMapFactory.SharedInstance.GetMap(tableName);
                    int max = context.GetObjects(new FetchSpecification(map)).Cast<IEntityObject>()
                        .Select(e => e.Row[externalIdColumn]).Where(v => v != null && !(v is DBNull))
                        .Select(v => Convert.ToInt32(v)).DefaultIfEmpty(0).Max();
                    return max + 1;
                }
            }
        }
    }
}
