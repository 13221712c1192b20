using System;
using System.Linq;

namespace cyviRix.Framework.Extensions
{
    public static class TypeExtensions
    {
        /// <summary>
        /// The type's name as C# writes it: generic arguments in angle brackets (List&lt;Guid&gt;), nullable
        /// value types with a question mark (int?), nested types after their owner.
        /// </summary>
        public static string CSharpName(this Type type)
        {
            if (type == null)
            {
                return null;
            }
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                return underlying.CSharpName() + "?";
            }
            if (type.IsArray)
            {
                return type.GetElementType().CSharpName() + "[" + new string(',', type.GetArrayRank() - 1) + "]";
            }
            string name = type.IsNested && !type.IsGenericParameter ? type.DeclaringType.CSharpName() + "." + type.Name : type.Name;
            if (!type.IsGenericType)
            {
                return name;
            }
            int tick = name.IndexOf('`');
            return (tick < 0 ? name : name.Substring(0, tick)) + "<" + string.Join(", ", type.GetGenericArguments().Select(CSharpName)) + ">";
        }
    }
}
