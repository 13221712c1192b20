/*
 * Builds the list of a person's email addresses that may receive patient-marketing mail. It reads
 * the global opt-in product parameter first, then loads the person's contact information. An
 * address is kept when it has text, has not been explicitly refused, is either explicitly allowed
 * or covered by the global opt-in, and its block status for the PatientMarketing group permits
 * sending. A missing person raises NotificationServiceException.
 */
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using FrameworkBO.Server.Notifications.PersonNotification.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using System;
using System.Collections.Generic;
using Repositories = cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Notifications.PersonNotification.BusinessLogic
{
    /// <summary>
    /// For Opt-In based notification send groups where the results are filtered by a configured preferences.
    /// e.g. PatientMarketing.
    /// </summary>
    [InstanceType(ClassName = "AllowedEmailAddressForPersonLookupForPatientMarketing",
        InstanceId = "PatientMarketing")]
    public class AllowedEmailAddressForPersonLookupForPatientMarketing : IAllowedEmailAddressForPersonLookupBySendGroup
    {
        private readonly IProductParameterRepository productParameterRepository;
        private readonly IPersonContactInformationRepository personContactInformationRepository;
        private readonly IEmailStatusBlockService emailStatusBlockService;
        /// <summary>
        /// Overwritten by every call to AllowedEmailAddresses, which is the only member that reads
        /// it.
        /// </summary>
        private global::cyviRix.FrameworkBO.Repositories.Models.PersonContactInformationDto personContactInformationDto;

        public AllowedEmailAddressForPersonLookupForPatientMarketing(IPersonContactInformationRepository personContactInformationRepository,
            IEmailStatusBlockService emailStatusBlockService, IProductParameterRepository productParameterRepository)
        {
            this.personContactInformationRepository = personContactInformationRepository;
            this.emailStatusBlockService = emailStatusBlockService;
            this.productParameterRepository = productParameterRepository;
        }

        public IEnumerable<EmailAddress> AllowedEmailAddresses(Guid personUid)
        {
            // Read before the person lookup, so the parameter is queried even when the person
            // turns out to be missing.
            var globalOptInEnabled = IsGlobalOptInEnabled();

            personContactInformationDto = personContactInformationRepository.GetContactInformation(personUid);
            if (personContactInformationDto == null)
            {
                throw new NotificationServiceException(
                    $"Unable to lookup email address for patient marketing notification email, person not found {personUid}");
            }

            var allowedEmails = new List<EmailAddress>();

            foreach (var email in personContactInformationDto.EmailContacts)
            {
                if (email.EmailRecipient == null ||
                    (string.IsNullOrEmpty(email.EmailRecipient.Email)))
                {
                    continue;
                }

                // An address with no stored preference (null) passes only when the global opt-in
                // is on. For example, null with opt-in false is skipped, while null with opt-in
                // true goes on to the block check.
                if (email.IsEmailAllowed == null && !globalOptInEnabled)
                {
                    continue;
                }

                // An explicit false excludes the address whatever the global opt-in says.
                if (email.IsEmailAllowed != null && email.IsEmailAllowed == false)
                {
                    continue;
                }

                // Addresses that pass the preference checks still need the block service to allow
                // PatientMarketing. Every address that passes is kept, not just the first.
                if (IsEmailAddressAllowed(email.EmailRecipient))
                {
                    allowedEmails.Add(email.EmailRecipient);
                }
            }

            return allowedEmails;
        }

        private bool IsEmailAddressAllowed(EmailAddress emailAddress)
        {
            var sendGroupKey = NotificationSendGroup.PatientMarketing;
            return emailStatusBlockService.ReadBlockStatus(emailAddress.Email).GetBlockStatusState((sendGroupKey)).CanSend;
        }

        private bool IsGlobalOptInEnabled()
        {
            var parameterValue = productParameterRepository.Read(SystemGuid.ProductParmeterPatientMarketingEmailGlobalOptIn);
            if (parameterValue == null)
            {
                return false;
            }

            // A parameter whose BoolValue is null or false counts as opt-in disabled, the same as
            // a missing parameter.
            return parameterValue.BoolValue == true;
        }
    }
}
