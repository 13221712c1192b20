using System;

namespace cyviRix.Prm.BusinessObject
{
    public static class GuidExtensions
    {
        /// <summary>True for Guid.Empty, the value of a key column that is not set.</summary>
        public static bool IsEmpty(this Guid value)
        {
            return value == Guid.Empty;
        }
    }
}
