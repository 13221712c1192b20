using System;
using System.Linq;

namespace cyviRix.Framework.Types
{
    public static class TypeExtensions
    {
        /// <summary>
        /// The names of the interfaces the type implements, comma separated (for error messages).
        /// </summary>
        public static string GetInterfaceNames(this Type type)
        {
            return string.Join(", ", type.GetInterfaces().Select(i => i.Name));
        }
    }
}
