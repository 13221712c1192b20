using System;
using System.Linq;

namespace Neo.Core.Util
{
    /// <summary>The objects of one entity class in a context, grouped by the value of one of their columns (fetched on first use).</summary>
    public class ObjectIndex<T> where T : IEntityObject
    {
        readonly Lazy<ILookup<object, T>> index;

        public ObjectIndex(ObjectContext context, string column)
        {
            index = new Lazy<ILookup<object, T>>(() => new FetchSpecification<T>(context).GetObjects().ToLookup(entity => entity.Row[column]));
        }
    }
}
