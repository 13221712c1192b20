/*
 * Exception for reconciliation failures, with an optional Guid Identifier naming the record
 * involved. Overloads either take a message as it is or build one with string.Format, with or
 * without an inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace cyviRix.Prm.Client.UI.Attachments.ClinicalInformationReconciliation 
{
    [Serializable]
    public class ReconcileException : Exception
    {
        public ReconcileException() { }
        public ReconcileException(string message) : base(message) { }
        /// <summary>
        /// This constructor and the setter are the only places that set Identifier; otherwise it
        /// stays Guid.Empty.
        /// </summary>
        public ReconcileException(Guid identifier, string message) : base(message)
        {
            Identifier = identifier;
        }
        /// <summary>
        /// A format that does not fit its arguments makes string.Format throw FormatException while
        /// the exception is being built. A call with one string and an Exception binds to the
        /// (message, innerException) overload, not to this one.
        /// </summary>
        public ReconcileException(string format, params object[] args) : base(string.Format(format, args)) {}
        public ReconcileException(string message, Exception innerException) : base(message, innerException) { }
        public ReconcileException(string format, Exception innerException, params object[] args) : base(string.Format(format, args), innerException) { }
        protected ReconcileException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public Guid Identifier { get; set; }
    }
}
