using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace AppService.Frameworks.Core.Mappers
{
    /// <summary>
    /// Type tests used when reducing mapped types to their element types.
    /// </summary>
    public static class PrimitiveHelper
    {
        public static bool IsCollectionType(Type type) =>
            (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ICollection<>))
            || type.GetInterfaces().Any(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ICollection<>));

        public static bool IsEnumerableType(Type type) => typeof(IEnumerable).IsAssignableFrom(type);

        public static bool IsListType(Type type) => typeof(IList).IsAssignableFrom(type);
    }
}
