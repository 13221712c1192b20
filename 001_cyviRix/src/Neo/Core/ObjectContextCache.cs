using System.Collections.Generic;
using System.Linq;

namespace Neo.Core
{
    /// <summary>
    /// A context that answers a repeated stored procedure call (same name and parameters) with the objects its first
    /// call loaded, for formatters that read the same data many times.
    /// </summary>
    public class ObjectContextCache : ObjectContext
    {
        readonly Dictionary<string, IEntityObjectList> results = new Dictionary<string, IEntityObjectList>();

        public T FetchEntityObject<T>(string storedProcedure, params object[] parameters)
        {
            return FetchEntityList<T>(storedProcedure, parameters).FirstOrDefault();
        }

        public new IEntityObjectList<T> FetchEntityList<T>(string storedProcedure, params object[] parameters)
        {
            var key = storedProcedure + "(" + NeoTracing.ConvertParametersToString(parameters, false) + ")";
            IEntityObjectList list;
            if (!results.TryGetValue(key, out list))
                results[key] = list = FetchEntityList(storedProcedure, parameters);
            return (IEntityObjectList<T>)list;
        }
    }
}
