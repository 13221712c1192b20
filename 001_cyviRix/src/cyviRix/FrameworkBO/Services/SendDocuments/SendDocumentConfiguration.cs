/*
 * Builds a SendDocumentSendData from caller-supplied setup data for three kinds of send: direct
 * message, fax and secure message. Each Configure method creates the send data and then runs the
 * same chain of private steps. These steps fill in the recipient, the disclosure audit data, the
 * sending provider, the subject and the message, and each throws ArgumentException when a required
 * value is missing or cannot be looked up. The direct path also picks a sender address, keeping
 * only addresses whose integration partner exists, is active and, when it needs a subdomain
 * certificate, has an active subdomain. The direct and fax methods turn those exceptions into a
 * failed CommandResult that carries the message; the secure message method does not catch them.
 */
using System;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces.SendDocuments;
using cyviRix.FrameworkBO.ServerLogging;
using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
using cyviRix.FrameworkBO.Services.SendDocuments.Models;
using cyviRix.FrameworkBO.Util.DisclosureReason;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.DirectMessage;
using Neo.Core;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.Services.SendDocuments
{
    public class SendDocumentConfiguration : ISendDocumentConfiguration
    {
        /// <summary>
        /// The can-send-as service is used twice: it supplies the per-user data stored on the send
        /// data, and it looks up the from address for a signed-in user.
        /// </summary>
        private readonly ISendDocumentCanSendAs sendDocumentCanSendAs;
        private readonly ISendDocumentRecipientFactory sendDocumentRecipientFactory;
        public SendDocumentConfiguration(ISendDocumentCanSendAs sendDocumentCanSendAs,
            ISendDocumentRecipientFactory sendDocumentRecipientFactory)
        {
            this.sendDocumentCanSendAs = sendDocumentCanSendAs;
            this.sendDocumentRecipientFactory = sendDocumentRecipientFactory;
        }

        public CommandResult<SendDocumentSendData> ConfigureDirectSendData(ObjectContext objectContext, SendDocumentSetupData setupData, CurrentUserDto currentUserDto)
        {
            try
            {
                var sendDocumentsLogger = ServerLoggers.SendDocumentsLogger();
                // The setup data is serialized to JSON only when info logging is enabled.
                if (sendDocumentsLogger.IsInfoEnabled) sendDocumentsLogger.Info("SendDocument: ConfigureDirectSendData SetupData: " + JsonConvert.SerializeObject(setupData));

                var sendData = new SendDocumentSendData
                {
                    SendDocumentCanSendAsData = sendDocumentCanSendAs.GetSendDocumentCanSendAsDataInstance(objectContext, currentUserDto),
                    CurrentUser = currentUserDto,
                    SendDocumentSendTypePreferences = setupData.SendDocumentSendTypePreferences,
                };

                // Order matters here. The recipient check runs first, so a missing recipient fails
                // before any other lookup. DetermineSendingProvider must run before the
                // from-address steps, because both of them read sendData.SendingProviderUid.
                AddRecipient(objectContext, setupData, sendData);
                AddRecordDisclosureAuditCreationData(objectContext, setupData, sendData, currentUserDto);
                DetermineSendingProvider(setupData, sendData);

                // A non-empty UserUid takes the can-send-as route; if no address qualifies there,
                // FromAddress simply stays unset. An empty UserUid falls back to the sending
                // provider's own direct addresses.
                if (sendData.CurrentUser.UserUid != Guid.Empty)
                {
                    AddFromAddressForCurrentUser(objectContext, sendData);
                }
                else
                {
                    AddFromAddressForProvider(objectContext, sendData);
                }

                AddSubject(setupData, sendData);
                AddMessage(setupData, sendData);

                if (sendDocumentsLogger.IsInfoEnabled) sendDocumentsLogger.Info("SendDocument: ConfigureDirectSendData serializedSendData: " + JsonConvert.SerializeObject(sendData));
                return CommandResult.Success(sendData);
            }
            catch (ArgumentException e)
            {
                return CommandResult.Failure<SendDocumentSendData>(e.Message);
            }
        }


        public CommandResult<SendDocumentSendData> ConfigureFaxSendData(ObjectContext objectContext, SendDocumentSetupData setupData, CurrentUserDto currentUserDto)
        {
            try
            {
                var sendDocumentsLogger = ServerLoggers.SendDocumentsLogger();
                if (sendDocumentsLogger.IsInfoEnabled) sendDocumentsLogger.Info("SendDocument: ConfigureFaxSendData SetupData: " + JsonConvert.SerializeObject(setupData));

                // Unlike the direct path, this path sets no can-send-as data and no from address,
                // and SendType is assigned last as Fax.
                var sendData = new SendDocumentSendData
                {
                    CurrentUser = currentUserDto
                };
                AddRecipient(objectContext, setupData, sendData);
                AddRecordDisclosureAuditCreationData(objectContext, setupData, sendData, currentUserDto);
                DetermineSendingProvider(setupData, sendData);
                AddSubject(setupData, sendData);
                AddMessage(setupData, sendData);
                sendData.SendType = SendType.Fax;

                return CommandResult.Success(sendData);
            }
            catch (ArgumentException e)
            {
                return CommandResult.Failure<SendDocumentSendData>(e.Message);
            }
        }

        public CommandResult<SendDocumentSendData> ConfigureSecureMessageSendData(ObjectContext objectContext,
            SendDocumentSetupData setupData, CurrentUserDto currentUserDto)
        {
            // There is no try/catch in this method, so an ArgumentException from any step reaches
            // the caller instead of becoming a failed result.
            var sendDocumentsLogger = ServerLoggers.SendDocumentsLogger();
            if (sendDocumentsLogger.IsInfoEnabled) sendDocumentsLogger.Info("SendDocument: ConfigureSecureMessageSendData SetupData: " + JsonConvert.SerializeObject(setupData));

            var sendData = new SendDocumentSendData { CurrentUser = currentUserDto };
            AddRecipient(objectContext, setupData, sendData);

            AddRecordDisclosureAuditCreationData(objectContext, setupData, sendData, currentUserDto);
            DetermineSendingProvider(setupData, sendData);
            AddSubject(setupData, sendData);
            AddMessage(setupData, sendData);

            sendData.SendType = SendType.SecureMail;
            return CommandResult.Success(sendData);
        }

        private void AddRecipient(ObjectContext objectContext, SendDocumentSetupData setupData, SendDocumentSendData sendData)
        {
            // An empty id fails before the factory is called. A recipient that the factory returns
            // with IsCreated false is also rejected.
            if (setupData.RecipientUid == Guid.Empty)
                throw new ArgumentException("Send Document Failed: Missing or Invalid RecipientUid");

            sendData.Recipient = sendDocumentRecipientFactory.CreateRecipient(objectContext, setupData);
            if (sendData.Recipient.IsCreated)
                return;

            throw new ArgumentException("Send Document Failed: Unable to get RecipientInformation for recipient.");
        }

        private void AddFromAddressForCurrentUser(ObjectContext objectContext, SendDocumentSendData sendData) 
        {
            var fromAddress = FromAddressForCurrentUser(objectContext, sendData.SendingProviderUid, sendData);
            if (fromAddress == null)
                return;
            sendData.FromAddress = DirectAddressFromArguments.Create(fromAddress);
        }

        private void AddFromAddressForProvider(ObjectContext objectContext, SendDocumentSendData sendData)
        {
            var fromAddress = FromAddressForProvider(objectContext, sendData.SendingProviderUid);
            if (fromAddress == null)
            {
                // A missing sender address is an error only when the send is already typed
                // DirectCommunicationEmail; for other types FromAddress is left unset.
                if(sendData.SendType == SendType.DirectCommunicationEmail)
                    throw new ArgumentException("Send Document failed: Unable to find Direct Address for Sender ProviderUid: " + sendData.SendingProviderUid);
                return;
            }
            sendData.FromAddress = DirectAddressFromArguments.Create(fromAddress);
        }

        private void AddSubject(SendDocumentSetupData setupData, SendDocumentSendData sendData)
        {
            // Both null and empty text fail this check, but whitespace-only text passes.
            if(string.IsNullOrEmpty(setupData.Subject))
                throw new ArgumentException("Send Document failed: Subject text is required in setup data!");
            sendData.Message.Subject = setupData.Subject;
        }

        private void AddMessage(SendDocumentSetupData setupData, SendDocumentSendData sendData)
        {
            if (string.IsNullOrEmpty(setupData.Message))
                throw new ArgumentException("Send Document failed: Message text is required in setup data!");
            sendData.Message.Message = setupData.Message;
        }

        private void AddRecordDisclosureAuditCreationData(ObjectContext objectContext, SendDocumentSetupData setupData, SendDocumentSendData sendData, CurrentUserDto currentUser)
        {
            if (setupData.DisclosureReasonUid == Guid.Empty)
                throw new ArgumentException("Send Document failed: DisclosureReason is required!");

            var (disclosedByUid, disclosedByName) = GetDisclosedBy(objectContext, setupData, currentUser);

            // DisclosureReasonUid is passed to the constructor and then set again in the
            // initializer. DisclosureDate is today's local date with the time part at midnight.
            sendData.AuditCreationData = new RecordDisclosureAuditCreationData(setupData.DisclosureReasonUid, setupData.PatientReferralUid, disclosedByUid, disclosedByName)
            {
                DisclosureReasonUid = setupData.DisclosureReasonUid,
                DisclosureDate = DateTime.Now.Date
            };

            // An empty VisitUid leaves the visit and patient ids unset. A non-empty VisitUid that
            // matches no row throws from GetVisit.
            var visit = GetVisit(objectContext, setupData.VisitUid);
            if (visit == null)
                return;

            sendData.AuditCreationData.VisitUid = visit.VisitUid;
            sendData.AuditCreationData.PatientUid = visit.PatientUid;
        }

        private (Guid disclosedByUid, string disclosedByName) GetDisclosedBy(ObjectContext objectContext, SendDocumentSetupData setupData, CurrentUserDto currentUser)
        {
            // An explicit DisclosedByUid wins over the current user. If both are empty, the result
            // is (Guid.Empty, null) and no person lookup is made. A uid with no matching person
            // also gives a null name.
            var disclosedByUid = setupData.DisclosedByUid != Guid.Empty ? setupData.DisclosedByUid : currentUser.UserUid;
            string disclosedByName = null;
            if (disclosedByUid != Guid.Empty)
            {
                var disclosedBy = FindPerson(objectContext, disclosedByUid);
                disclosedByName = disclosedBy?.FullName.Trim();
            }
            return (disclosedByUid, disclosedByName);
        }

        private ViewFindDirectAddressTo ToAddressForRecipient(ObjectContext objectContext, Guid recipientUid)
        {
            var validRecipientsList = DirectAddressToRepository.FindToAddressForProvider(objectContext, recipientUid);
            if (validRecipientsList != null)
                return validRecipientsList;

            // no recipient for the recipientUid was found, try the medical services submissions source
            return DirectAddressToRepository.FindToAddressForMedicalServicesProvider(objectContext, recipientUid);
        }

        private ViewSenderDirectAddress FromAddressForCurrentUser(ObjectContext objectContext, Guid sendingProviderUid, SendDocumentSendData sendData) 
        {
            // The candidate address is dropped, returning null, when it has no integration
            // partner, when that partner is inactive, or when the partner needs a subdomain
            // certificate but the subdomain is not active.
            var fromAddress = sendDocumentCanSendAs.FromAddressForCurrentUser(objectContext, sendingProviderUid, sendData.SendDocumentCanSendAsData);
            if (fromAddress == null)
                return null;

            var integrationPartner = GetDirectMailIntegrationPartner(objectContext, fromAddress.TransmissionConfigurationUid);
            if (integrationPartner == null || integrationPartner.Inactive)
                return null;

            if (integrationPartner.IsSubdomainCertificateRequired() &&
                !integrationPartner.IsSubdomainActive())
                return null;

            return fromAddress;
        }

        private ViewFindDirectMailAddress FromAddressForProvider(ObjectContext objectContext, Guid sendingProviderUid)
        {
            // Keeps the acceptable addresses in the order they were found, so the first one can be
            // used when none of them is marked default.
            var availableFromAddresses = ObjectContext.EntityMapFactory.CreateEntityList<ViewFindDirectMailAddress>();

            var foundFromAddressList = ViewFindDirectMailAddress.FindFromAddressForProvider(objectContext, sendingProviderUid);
            if (foundFromAddressList == null)
                return null;

            foreach (var possibleFromAddress in foundFromAddressList)
            {
                var integrationPartner = GetDirectMailIntegrationPartner(objectContext, possibleFromAddress.TransmissionConfigurationUid);
                if (integrationPartner == null || integrationPartner.Inactive)
                    continue;

                if (integrationPartner.IsSubdomainCertificateRequired() &&
                    !integrationPartner.IsSubdomainActive())
                    continue;

                // The first acceptable address marked default is returned at once. For example,
                // given [A with an inactive partner, B acceptable, C acceptable and default], the
                // result is C; without C, the result is B.
                if (possibleFromAddress.IsDefault)
                    return possibleFromAddress;

                availableFromAddresses.Add(possibleFromAddress);
            }

            return availableFromAddresses.Count > 0 ? availableFromAddresses[0] : null;
        }

        private DirectMessageIntegrationPartner GetDirectMailIntegrationPartner(ObjectContext objectContext, Guid transmissionConfigurationUid)
        {
            // An empty transmission configuration id counts as no partner, so the callers skip
            // that address.
            if (transmissionConfigurationUid == Guid.Empty)
                return null;

            var integrationPartner = DirectMessageIntegrationPartnerRepository.GetDirectMessageIntegrationPartner(objectContext, transmissionConfigurationUid);
            return integrationPartner ?? null;
        }

        private Visit GetVisit(ObjectContext objectContext, Guid visitUid)
        {
            // A visit is optional, so an empty id means no visit rather than an error.
            if (visitUid == Guid.Empty)
                return null;

            var visit = objectContext.GetObjectFromTable<Visit>(visitUid, ObjectContext.LoadRules.RowLoadTypeWithoutLocation);
            if (visit != null)
                return visit;

            throw new ArgumentException("Send Document failed: Unable to find Visit for VisitUid: " + visitUid);
        }

        private void DetermineSendingProvider(SendDocumentSetupData setupData, SendDocumentSendData sendData)
        {
            // The precedence is the explicit SendingProviderUid first, then the current user's
            // UserUid. The method throws only when both of them are empty.
            if (setupData.SendingProviderUid != Guid.Empty)
            {
                sendData.SendingProviderUid = setupData.SendingProviderUid;
                return;
            }

            sendData.SendingProviderUid = sendData.CurrentUser.UserUid;
            if (sendData.SendingProviderUid != Guid.Empty)
                return;

            throw new ArgumentException("Send Document failed: Sending Provider or CurrentUser is required!");
        }

        private Person FindPerson(ObjectContext objectContext, Guid personUid)
        {
            return objectContext.GetObjectFromTable<Person>(personUid, ObjectContext.LoadRules.RowLoadTypeWithoutLocation);
        }
    }
}
