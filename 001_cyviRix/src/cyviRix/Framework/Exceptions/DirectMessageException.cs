using System;

namespace cyviRix.Framework.Exceptions
{
    /// <summary>A Direct message that fails validation or can't be sent.</summary>
    public class DirectMessageException : Exception
    {
        public DirectMessageException(string message) : base(message) { }

        public DirectMessageException(string message, Exception innerException) : base(message, innerException) { }
    }
}
