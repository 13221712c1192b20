/*
 * Supplies the PatientPortalMessage send group to the shared base lookup, passing the
 * contact-information repository and block-status service to the base constructor. The
 * InstanceType attribute gives it the PatientPortalMessage instance id.
 */
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.PersonNotification.BusinessLogic
{
    /// <summary>
    /// For Opt-In based notification send groups where the results are filtered by a configured preferences
    /// e.g. PatientPortalMessage.
    /// </summary>
    [InstanceType(ClassName = "AllowedEmailAddressForPersonLookupForPatientPortalMessage", InstanceId = "PatientPortalMessage")]
    public class AllowedEmailAddressForPersonLookupForPatientPortalMessage : AllowedEmailAddressForPersonLookupForPatientBase
    {
        public AllowedEmailAddressForPersonLookupForPatientPortalMessage(
            IPersonContactInformationRepository personContactInformationRepository,
            IEmailStatusBlockService emailStatusBlockService)
            : base(personContactInformationRepository, emailStatusBlockService)
        {
        }

        /// <summary>
        /// This is the only member the subclass changes: it fixes the send group reported to the
        /// base class as PatientPortalMessage.
        /// </summary>
        protected override NotificationSendGroup NotificationSendGroup
        {
            get { return NotificationSendGroup.PatientPortalMessage; }
        }
    }
}
