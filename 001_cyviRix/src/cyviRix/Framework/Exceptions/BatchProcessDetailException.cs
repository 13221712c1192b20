using System;

namespace cyviRix.Framework.Exceptions
{
    /// <summary>
    /// Thrown when one batch process detail can't be processed; the handler records it as that detail's error.
    /// </summary>
    [Serializable]
    public class BatchProcessDetailException : Exception
    {
        public BatchProcessDetailException(string message) : base(message) { }

        public BatchProcessDetailException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Also keeps the detail's XML (e.g. the statement XML) that was being processed.
        /// </summary>
        public BatchProcessDetailException(string message, string detailXml, Exception innerException) : base(message, innerException)
        {
            DetailXml = detailXml;
        }

        public string DetailXml { get; }
    }
}
