using System;

namespace cyviRix.FrameworkBO.Services.SendDocuments.Models
{
    /// <summary>
    /// Thrown when sending documents cannot go on (missing address, credentials or partner record).
    /// </summary>
    [Serializable]
    public class SendDocumentOperationAbortedException : Exception
    {
        public SendDocumentOperationAbortedException(string message) : base(message)
        {
        }

        public SendDocumentOperationAbortedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
