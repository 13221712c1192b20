/*
 * Defines the email service's exception types: a base type deriving from ApplicationException and
 * a not-set-up subtype. Each has a message constructor and the constructor that runtime
 * serialization needs.
 */
using System;
using System.Runtime.Serialization;

namespace cyviRix.FrameworkBO.Services.Email
{
    [Serializable]
    public class EmailServiceException : ApplicationException
    {
        public EmailServiceException(string message)
            : base(message)
        {
        }

         /// <summary>
         /// Called by the runtime when a serialized instance is rebuilt.
         /// </summary>
         public EmailServiceException(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt)
        {
        }
    }

    [Serializable]
    public class EmailServiceNotSetupException : EmailServiceException
    {
        public EmailServiceNotSetupException(string message)
            : base(message)
        {
        }

        public EmailServiceNotSetupException(SerializationInfo info, StreamingContext ctxt)
           : base(info, ctxt)
        {
        }
    }
}
