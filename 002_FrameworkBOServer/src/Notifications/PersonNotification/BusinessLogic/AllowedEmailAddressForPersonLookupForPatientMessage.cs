/*
 * The patient-message form of the allowed-email lookup keeps the base class's lookup and filtering
 * and fixes the send group to PatientMessage, under the instance id "PatientMessage".
 */
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.PersonNotification.BusinessLogic
{
    [InstanceType(InstanceId = "PatientMessage", ClassName = nameof(AllowedEmailAddressForPersonLookupForPatientMessage))]
    public class AllowedEmailAddressForPersonLookupForPatientMessage : AllowedEmailAddressForPersonLookupForPatientBase
    {
        public AllowedEmailAddressForPersonLookupForPatientMessage(IPersonContactInformationRepository personContactInformationRepository, IEmailStatusBlockService emailStatusBlockService) : base(
            personContactInformationRepository, emailStatusBlockService)
        {
        }

        /// <summary>
        /// Every address this lookup returns has passed the block status check for PatientMessage.
        /// </summary>
        protected override NotificationSendGroup NotificationSendGroup => NotificationSendGroup.PatientMessage;
    }
}
