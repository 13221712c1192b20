/*
 * Declares a single email send with sender, recipient, subject, body and an HTML flag, returning a
 * bool.
 */
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IEmailSvc
    {
        bool SendEmail(ObjectContext oc, string mailFrom, string mailTo, string subject, string body, bool isBodyHtml);
    }
}
