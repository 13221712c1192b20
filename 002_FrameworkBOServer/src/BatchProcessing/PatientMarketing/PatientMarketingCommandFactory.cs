/*
 * Sends one patient marketing notification for one batch process detail row, wrapped as a command.
 * The factory pairs the single receiver it was built with and a staging request into a command
 * object, so every command it makes shares that receiver. Running the receiver reads the batch
 * process and its intermediate XML, then reads the detail row's XML. It builds a notification
 * request for the row's patient with a callback keyed to the detail uid, sends it, appends the
 * send statuses to the detail XML and saves that XML back. Detail and notification-service
 * exceptions are recorded as errors on the detail row instead of failing the command.
 */
using System;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using cyviRix.FrameworkBO.Services.BatchProcessing.Interfaces;
using cyviRix.FrameworkBO.Services.BatchProcessing.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientMarketing;
using BatchProcessLogger = cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging.BatchProcessLogger;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using BatchProcessStagingRequest = FrameworkBO.Server.BatchProcessing.Models.BatchProcessStagingRequest;
using FormattingTemplateId = cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth.FormattingTemplateId;
using IPatientMarketingCommandFactory = cyviRix.FrameworkBO.Services.BatchProcessing.Interfaces.IPatientMarketingCommandFactory;

namespace FrameworkBO.Server.BatchProcessing.PatientMarketing
{
    public class PatientMarketingCommandFactory : IPatientMarketingCommandFactory
    {
        private SendNotificationsToPatientCommand receiver;

        public PatientMarketingCommandFactory(SendNotificationsToPatientCommand receiver)
        {
            this.receiver = receiver;
        }

        public ICommandWithActionResult CreateSendNotificationsToPatientCommand(BatchProcessStagingRequest batchProcessStagingRequest)
        {
            // The request and the shared receiver are handed to the returned command, and no
            // sending happens here.
            return new CommandWithRequestDataAndResult<BatchProcessStagingRequest>(receiver, batchProcessStagingRequest);
        }
    }

    public class SendNotificationsToPatientCommand : ICommandReceiverWithRequestDataAndResult<BatchProcessStagingRequest>
    {
        private readonly IBatchProcessDetailPatientMarketingRepository batchProcessDetailPatientMarketingRepository;
        private readonly IBatchProcessPatientMarketingRepository batchProcessPatientMarketingRepository;
        private readonly IAppServerDbContext appServerDbContext;
        private readonly IPatientNotificationRequestCreator patientNotificationRequestCreator;
        private readonly INotificationSendingService notificationSendingService;

        public SendNotificationsToPatientCommand(
            IAppServerDbContext appServerDbContext,
            IPatientNotificationRequestCreator patientNotificationRequestCreator,
            INotificationSendingService notificationSendingService,
            IBatchProcessPatientMarketingRepository batchProcessPatientMarketingRepository,
            IBatchProcessDetailPatientMarketingRepository batchProcessDetailPatientMarketingRepository)
        {
            this.appServerDbContext = appServerDbContext;
            this.patientNotificationRequestCreator = patientNotificationRequestCreator;
            this.notificationSendingService = notificationSendingService;
            this.batchProcessPatientMarketingRepository = batchProcessPatientMarketingRepository;
            this.batchProcessDetailPatientMarketingRepository = batchProcessDetailPatientMarketingRepository;
        }

        /// <summary>
        /// Returns failure only when the batch process uid is empty or no batch process is read; a
        /// missing detail row or a caught send exception still returns success.
        /// </summary>
        public ActionResult Execute(BatchProcessStagingRequest batchProcessStagingRequest)
        {
            // Within this method the object context is passed only to BatchProcessDetailError,
            // while the detail XML is saved through the repository.
            using (var objectContext = appServerDbContext.GetDefaultObjectContext("SendNotificationsToPatientCommand"))
            {
                BatchProcessLogger.Current.Info("SendMessagesToSelectedPatientsCommand: SendMessagesForSelectedPatients - begin");
                var batchProcessDto = FindBatchProcess(batchProcessStagingRequest.BatchProcessUid);
                if (batchProcessDto == null)
                {
                    return new ActionResult() { IsSuccess=false, ResultMessage = "Unable to send messages to patient - no valid Batch Process found."};
                }
                
                PatientMarketingBatchIntermediateXml batchProcessIntermediateXml = batchProcessPatientMarketingRepository.IntermediateXmlFromXml(batchProcessDto.IntermediateXml);

                // Only these two exception types are caught, so any other exception leaves Execute
                // without saving the context.
                try
                {
                    SendNotificationToPatient(batchProcessStagingRequest.BatchProcessDetailUid, batchProcessIntermediateXml);
                }
                catch (BatchProcessDetailException e)
                {
                    BatchProcessDetailError.SetErrorFromException(objectContext, batchProcessStagingRequest.BatchProcessDetailUid, e);
                }
                catch (NotificationServiceException e)
                {
                    BatchProcessDetailError.SetErrorFromException(objectContext, batchProcessStagingRequest.BatchProcessDetailUid, e);
                }


                // The context is saved only when it has changes, such as a recorded error, so a
                // clean send makes no save call here.
                if (objectContext.HasChanges)
                {
                    objectContext.SaveChanges();
                }
                BatchProcessLogger.Current.Info("SendMessagesToSelectedPatientsCommand: SendMessagesForSelectedPatients - done");

                return new ActionResult() { IsSuccess = true };
            }
        }

        private void SendNotificationToPatient(
            Guid batchProcessDetailUid,
            PatientMarketingBatchIntermediateXml batchProcessIntermediateXml)
        {
            // An empty uid or a row that is not found ends the send silently, with no error
            // recorded.
            var batchProcessDetailDto = FindBatchProcessDetail(batchProcessDetailUid);
            if( batchProcessDetailDto == null)
            {
                return;
            }

            PatientMarketingBatchDetailXml detailXml = batchProcessDetailPatientMarketingRepository.DetailXmlFromXml(batchProcessDetailDto.DetailXml);

            // The patient uid becomes the template's root object, so the message is formatted
            // against this row's patient.
            var formattingTemplateIdentifier = GetFormattingTemplate(detailXml.PatientUid, batchProcessIntermediateXml.SendParameters.FormattingTemplateId);

            // The callback carries the detail uid as Uid1, so the callback handler receives the
            // uid of this detail row.
            NotificationEventCallbackDefinition callbackCreator = CreateCallbackHandler(batchProcessDetailUid);

            NotificationRequest request = patientNotificationRequestCreator.CreateRequest(
                detailXml.PatientUid,
                formattingTemplateIdentifier,
                batchProcessIntermediateXml.SendingPrmUserUid,
                NotificationSendGroup.PatientMarketing,
                callbackCreator,
                batchProcessIntermediateXml.SendParameters.SendAsEmailAllowed,
                batchProcessIntermediateXml.SendParameters.SendAsTextAllowed,
                batchProcessIntermediateXml.SendParameters.EmailSubject);

            NotificationStatus result = notificationSendingService.SendNotification(request);

            // Statuses are appended and saved only after the send returns; if SendNotification
            // throws, nothing is saved to this row's XML.
            SaveResultsInDetailXml(result, detailXml, batchProcessIntermediateXml);

            batchProcessDetailPatientMarketingRepository.SaveDetailXml(batchProcessDetailUid, detailXml);
        }

        private NotificationEventCallbackDefinition CreateCallbackHandler(Guid batchProcessDetailUid)
        {
            string callbackAqn = PatientMarketingNotificationEventCallbackHandler
                .GetAqnString();

            return new NotificationEventCallbackDefinition
            {
                CallbackAqn = callbackAqn,
                CallbackArgs = new NotificationEventCallbackArgs
                {
                    Uid1 = batchProcessDetailUid,
                }
            };
        }

        private void SaveResultsInDetailXml(
            NotificationStatus status,
            PatientMarketingBatchDetailXml detailXml,
            PatientMarketingBatchIntermediateXml batchProcessIntermediateXml)
        {
            // Each status the service reports is passed to AddSendStatus in turn.
            foreach( var sendStatus in status.SendStatues)
            {
                detailXml.AddSendStatus(sendStatus);
            }
        }

        /// <summary>
        /// Example: a template id with uid T and a patient uid P give an identifier with
        /// FormattingTemplateUid T and RootObjectUid P.
        /// </summary>
        private FormattingTemplateIdentifier GetFormattingTemplate(
            Guid personUid,
            FormattingTemplateId formattingTemplateId)
        {
            var result = new FormattingTemplateIdentifier()
            {
                FormattingTemplateUid = formattingTemplateId.Uid,
                RootObjectUid = personUid,
            };

            return result;
        }

        private BatchProcessDetailDto FindBatchProcessDetail(Guid batchProcessDetailUid)
        {
            // An empty uid returns null without reading the repository, and
            // SendNotificationToPatient treats null as nothing to send.
            if( batchProcessDetailUid == Guid.Empty)
            {
                return null;
            }

            return batchProcessDetailPatientMarketingRepository.Read(batchProcessDetailUid);
        }
        private BatchProcessDto FindBatchProcess(Guid batchProcessUid)
        {
            // An empty uid returns null without a read, and Execute turns that null into its
            // failure result.
            if (batchProcessUid == Guid.Empty)
            {
                return null;
            }

            return batchProcessPatientMarketingRepository.Read(batchProcessUid);
        }


    }
}
