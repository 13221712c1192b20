using System;

namespace cyviRix.Framework.Exceptions
{
    /// <summary>A notification (email, SMS, document for a notification) that could not be built or sent.</summary>
    public class NotificationServiceException : Exception
    {
        public NotificationServiceException(string message) : base(message) { }

        public NotificationServiceException(string message, Exception innerException) : base(message, innerException) { }
    }
}
