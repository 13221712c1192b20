using System;

namespace cyviRix.Framework.Exceptions
{
    /// <summary>A batch process that can't generate its details (nothing matches, too many, no access).</summary>
    public class BatchProcessException : Exception
    {
        public BatchProcessException(string message) : base(message) { }

        public BatchProcessException(string message, Exception innerException) : base(message, innerException) { }
    }
}
