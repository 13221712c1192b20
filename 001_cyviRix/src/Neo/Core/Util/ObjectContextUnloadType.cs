using System;
using System.Linq;

namespace Neo.Core.Util
{
    /// <summary>Within its scope the given types count as not loaded in the context, so fetches reach the store.</summary>
    public sealed class ObjectContextUnloadType : IDisposable
    {
        readonly ObjectContext context;
        readonly Type[] wereLoaded;

        public ObjectContextUnloadType(ObjectContext context, params Type[] types)
        {
            this.context = context;
            wereLoaded = types.Where(context.IsLoaded).ToArray();
            foreach (var type in wereLoaded)
                context.UnMarkAsLoaded(type);
        }

        public void Dispose()
        {
            foreach (var type in wereLoaded)
                context.MarkAsLoaded(type);
        }
    }
}
