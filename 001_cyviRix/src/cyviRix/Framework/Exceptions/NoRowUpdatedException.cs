using System;

namespace cyviRix.Framework.Exceptions
{
    /// <summary>
    /// Thrown when an update meant for exactly one row changed none or several.
    /// </summary>
    [Serializable]
    public class NoRowUpdatedException : Exception
    {
        public NoRowUpdatedException(string message) : base(message) { }
    }
}
