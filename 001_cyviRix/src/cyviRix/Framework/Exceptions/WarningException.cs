using System;

namespace cyviRix.Framework.Exceptions
{
    /// <summary>A condition that stops an operation on one object and is reported as a warning, not an error.</summary>
    [Serializable]
    public class WarningException : Exception
    {
        public WarningException(string message, Guid objectUid) : base(message)
        {
            ObjectUid = objectUid;
        }

        /// <summary>The object the warning is about (Guid.Empty when none).</summary>
        public Guid ObjectUid { get; }
    }
}
