using System.Collections;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.ActionsEngine
{
    public partial class ActionService
    {
        /// <summary>
        /// A control's value is empty when it is null, an empty string, an empty list, or its
        /// type's default (false for a check box).
        /// </summary>
        private static bool IsEmptyValue<T>(T value)
        {
            switch (value)
            {
                case null:
                    return true;
                case string text:
                    return string.IsNullOrEmpty(text);
                case ICollection list:
                    return list.Count == 0;
                default:
                    return EqualityComparer<T>.Default.Equals(value, default(T));
            }
        }
    }
}
