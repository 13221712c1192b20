using System;

namespace cyviRix.Framework.Exceptions
{
    /// <summary>
    /// Thrown where the code meets a state a developer must fix (missing setting, wrong argument, unhandled case).
    /// </summary>
    [Serializable]
    public class DeveloperException : Exception
    {
        public DeveloperException(string message) : base(message) { }

        public DeveloperException(string message, Exception innerException) : base(message, innerException) { }
    }
}
