using System;

namespace cyviRix.Framework.Exceptions
{
    /// <summary>The current user has no permission for the function asked for.</summary>
    public class AccessDenied : Exception
    {
        public AccessDenied(string message) : base(message) { }
    }
}
