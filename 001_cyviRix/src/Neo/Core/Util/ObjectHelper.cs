using System;

namespace Neo.Core.Util
{
    /// <summary>Small helpers of data stores and importers.</summary>
    public static class ObjectHelper
    {
        /// <summary>The fetch of the one row of <paramref name="tableName"/> with the given primary key values.</summary>
        public static IFetchSpecification CreatePrimaryKeyFetchSpec(string tableName, object[] pkvalues, object[] eMapArgs)
        {
            var map = ObjectContext.EntityMapFactory.GetMap(tableName);
            return new FetchSpecification(map, Qualifier.Format(map.PrimaryKeyColumn + " = {0}", pkvalues[0]));
        }

        /// <summary>A value (e.g. XML attribute text) as <paramref name="type"/>.</summary>
        public static object ConvertType(object value, Type type)
        {
            return ObjectContext.ConvertTo(value, type);
        }
    }
}
