using System;
using Neo.Core;

namespace AppService.Frameworks.Core.Extensions
{
    public static class ObjectContextExtensions
    {
        /// <summary>
        /// A Lazy that hands out this already-open context.
        /// </summary>
        public static Lazy<ObjectContext> ToStaticLazy(this ObjectContext objectContext) => new Lazy<ObjectContext>(() => objectContext);
    }
}
