using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    /// <summary>
    /// Combines license, setup and enabled flags for email and SMS sending.
    /// </summary>
    public interface INotificationConfiguration
    {
        /// <summary>
        /// IsEmailSendingEnabled, IsEmailLicenseValid and IsEmailSendingSetup are the separate
        /// checks behind activation.
        /// </summary>
        bool IsEmailSendingEnabled();

        bool IsEmailLicenseValid();

        bool IsEmailSendingSetup();

        /// <summary>
        /// Checks the system and client configuration to determine if email sending is activated.
        /// </summary>
        /// <remarks>An optional workflow log object can be used to track specific problems preventing email to be sent.</remarks>
        bool IsEmailSendingActivated(WorkflowLog workflowLog = null);

        /// <summary>
        /// Address used as the sender of outgoing emails.
        /// </summary>
        EmailAddress GetEmailFromAddress();

        bool IsSmsMessageSendingEnabled();

        /// <summary>
        /// Number used as the sender of outgoing SMS.
        /// </summary>
        string GetSmsMessageSendingPhoneNumber();

        bool IsSMSTextingLicenseValid();

        /// <summary>
        /// SMS counterpart of IsEmailSendingActivated.
        /// </summary>
        bool IsSMSSendingActivated();
    }
}
