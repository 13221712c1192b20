using System;

namespace cyviRix.Framework.Exceptions
{
    /// <summary>
    /// A business-object import file that cannot be imported here: not XML, not an export, or
    /// exported from another place or type.
    /// </summary>
    public class ImportExportException : Exception
    {
        public ImportExportException(string message) : base(message) { }
        public ImportExportException(string message, Exception innerException) : base(message, innerException) { }
    }
}
