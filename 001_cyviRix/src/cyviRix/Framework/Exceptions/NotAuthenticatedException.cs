using System;

namespace cyviRix.Framework.Exceptions
{
    /// <summary>A service call made without an authenticated session.</summary>
    public class NotAuthenticatedException : Exception
    {
        public NotAuthenticatedException(string message) : base(message) { }
    }
}
