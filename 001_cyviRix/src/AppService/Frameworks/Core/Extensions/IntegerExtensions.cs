using System;

namespace AppService.Frameworks.Core.Extensions
{
    public static class IntegerExtensions
    {
        /// <summary>
        /// The Guid that stands for an integer drug-database id (MEDID, MNID) where a uid list is asked for:
        /// the id in the first four bytes, the rest zero.
        /// </summary>
        public static Guid ToGuid(this int value) => new Guid(value, 0, 0, new byte[8]);
    }
}
