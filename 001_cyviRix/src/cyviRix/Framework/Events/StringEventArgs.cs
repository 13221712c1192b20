using System;

namespace cyviRix.Framework.Events
{
    /// <summary>An event carrying a text (a status message, a table name).</summary>
    public class StringEventArgs : EventArgs
    {
        public StringEventArgs(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
