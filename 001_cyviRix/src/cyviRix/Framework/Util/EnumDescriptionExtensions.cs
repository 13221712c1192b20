using System;
using cyviRix.Framework.Types;

namespace cyviRix.Framework.Util
{
    public static class EnumDescriptionExtensions
    {
        /// <summary>
        /// The member's [Description], or its name when it has none.
        /// </summary>
        public static string ToDescriptionString(this Enum value)
        {
            return value.GetDescription();
        }
    }
}
