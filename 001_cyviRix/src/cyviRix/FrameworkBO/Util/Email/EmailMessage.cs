/*
 * Base class for an outgoing email. Subclasses supply the sender, recipient, subject, body and
 * HTML flag. TrySend opens a named object context from the database context, asks the factory for
 * an email service bound to that context, and sends the subclass values through it.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.Email
{
    public abstract class EmailMessage
    {
        protected readonly IEmailSvcFactory _emailSvcFactory;

        protected abstract string MailFrom { get; }

        protected abstract string MailTo { get; }

        protected abstract string Subject { get; }

        protected abstract string Body { get; }

        protected abstract bool IsBodyHtml { get; }

        protected EmailMessage(IEmailSvcFactory emailSvcFactory)
        {
            _emailSvcFactory = emailSvcFactory;
        }

        public bool TrySend(IDBContext dbContext, out string isInvalidMessage)
        {
            var sent = false;
            
            using (ObjectContext objectContext = dbContext.GetObjectContext("EmailMessage.Send"))
            {
                var emailSvc = _emailSvcFactory.GetEmailSvc(objectContext);
                sent = emailSvc.SendEmail(objectContext,
                    MailFrom,
                    MailTo,
                    Subject,
                    Body,
                    IsBodyHtml);
            }
            
            // On failure the out text is a fixed message, and on success it is null, so callers
            // can test it for null.
            isInvalidMessage = !sent ? "Failed in Send" : null;

            return sent;
        }

        protected static bool IsValidEmail(string emailAddress)
        {
            // A null or empty address counts as valid here, and only a non-empty address goes to
            // the validator.
            return string.IsNullOrEmpty(emailAddress) || new EmailAddressValidator().IsValid(emailAddress);
        }
    }
}
