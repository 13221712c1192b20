using System;

namespace cyviRix.Framework.Exceptions
{
    /// <summary>
    /// Thrown when an old primary key is mapped to a new one twice for the same table (import key maps).
    /// </summary>
    [Serializable]
    public class DuplicatePrimaryKeyException : Exception
    {
        public DuplicatePrimaryKeyException(string message) : base(message) { }
    }
}
