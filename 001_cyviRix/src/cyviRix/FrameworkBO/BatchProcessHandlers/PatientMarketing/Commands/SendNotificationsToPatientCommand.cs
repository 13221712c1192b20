/*
 * Handles one staged batch request by sending a notification to the patient of one batch detail
 * record and storing the returned send statuses. Execute opens an object context, loads the batch
 * and parses its intermediate XML. SendNotificationToPatient then loads the detail and builds a
 * template identifier rooted at the patient, plus a callback definition carrying the detail uid.
 * It asks the request creator for a request, sends it, appends the statuses to the detail XML and
 * saves it. Two detail-level exception types are recorded as errors on the detail instead of
 * failing the command.
 */
using System;
using ApplicationServer.Interfaces;
using FrameworkBO.MobileNeo;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing.Commands;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientMarketing;
using Neo.Core;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing.Commands
{
    public class SendNotificationsToPatientCommand
        : ICommandReceiverWithRequestDataAndResult<BatchProcessStagingRequest>
    {
        private readonly IBatchProcessDetailPatientMarketingRepository batchProcessDetailPatientMarketingRepository;
        private readonly IBatchProcessPatientMarketingRepository batchProcessPatientMarketingRepository;
        private readonly IDBContextProvider dbContextProvider;
        private readonly INotificationSendingService notificationSendingService;
        private readonly IPatientNotificationRequestCreator patientNotificationRequestCreator;

        public SendNotificationsToPatientCommand(IDBContextProvider dbContextProvider,
            IPatientNotificationRequestCreator patientNotificationRequestCreator,
            INotificationSendingService notificationSendingService,
            IBatchProcessPatientMarketingRepository batchProcessPatientMarketingRepository,
            IBatchProcessDetailPatientMarketingRepository batchProcessDetailPatientMarketingRepository)
        {
            this.dbContextProvider = dbContextProvider;
            this.patientNotificationRequestCreator = patientNotificationRequestCreator;
            this.notificationSendingService = notificationSendingService;
            this.batchProcessPatientMarketingRepository = batchProcessPatientMarketingRepository;
            this.batchProcessDetailPatientMarketingRepository = batchProcessDetailPatientMarketingRepository;
        }

        /// <summary>
        /// Returns IsSuccess false only when the batch cannot be found. A missing detail, or a
        /// detail error recorded by the catches below, still yields IsSuccess true. Exceptions of
        /// other types propagate out and skip the save.
        /// </summary>
        public ActionResult Execute(BatchProcessStagingRequest batchProcessStagingRequest)
        {
            // The context lives only for this call, which is why pending changes from the error
            // recording are saved inside the using block.
            using (var objectContext = dbContextProvider.GetDefaultObjectContext("SendNotificationsToPatientCommand"))
            {
                BatchProcessLogger.Current.Info("SendMessagesToSelectedPatientsCommand: SendMessagesForSelectedPatients - begin");
                var batchProcessDto = FindBatchProcess(batchProcessStagingRequest.BatchProcessUid);
                if (batchProcessDto == null)
                {
                    return new ActionResult
                           {
                               IsSuccess = false,
                               ResultMessage = "Unable to send messages to patient - no valid Batch Process found."
                           };
                }
                // Parsed once per request, this supplies the send parameters and sending user for
                // the request built later.
                var batchProcessIntermediateXml = batchProcessPatientMarketingRepository.IntermediateXmlFromXml(batchProcessDto.IntermediateXml);
                try
                {
                    SendNotificationToPatient(batchProcessStagingRequest.BatchProcessDetailUid, batchProcessIntermediateXml);
                }
                catch (BatchProcessDetailException exception)
                {
                    BatchProcessDetailError.SetErrorFromException(objectContext, batchProcessStagingRequest.BatchProcessDetailUid, exception);
                }
                catch (NotificationServiceException exception)
                {
                    BatchProcessDetailError.SetErrorFromException(objectContext, batchProcessStagingRequest.BatchProcessDetailUid, exception);
                }
                // Errors set in the catches above become persistent here, and with no pending
                // change nothing is saved.
                if (objectContext.HasChanges)
                {
                    objectContext.SaveChanges();
                }
                BatchProcessLogger.Current.Info("SendMessagesToSelectedPatientsCommand: SendMessagesForSelectedPatients - done");
                return new ActionResult { IsSuccess = true };
            }
        }

        /// <summary>
        /// A missing detail returns quietly, with no notification, no error and no saved XML.
        /// </summary>
        private void SendNotificationToPatient(Guid batchProcessDetailUid, PatientMarketingBatchIntermediateXml batchProcessIntermediateXml)
        {
            BatchProcessDetailDto batchProcessDetailDto = FindBatchProcessDetail(batchProcessDetailUid);
            if (batchProcessDetailDto == null)
            {
                return;
            }
            
            var detailXml = batchProcessDetailPatientMarketingRepository.DetailXmlFromXml(batchProcessDetailDto.DetailXml);
            // The template identifier pairs the batch-wide template uid with the patient uid as
            // its root object.
            FormattingTemplateIdentifier formattingTemplate = GetFormattingTemplate(detailXml.PatientUid, batchProcessIntermediateXml.SendParameters.FormattingTemplateId);
            NotificationEventCallbackDefinition notificationEventCallbackDefinition = CreateCallbackHandler(batchProcessDetailUid);
            // The request takes the sending user from the intermediate XML and uses the
            // PatientMarketing send group. The email and text allowance flags and the email
            // subject come from the batch send parameters, so every detail of a batch shares these
            // settings.
            NotificationRequest notificationRequest = patientNotificationRequestCreator.CreateRequest(detailXml.PatientUid, 
                                                                                                      formattingTemplate, 
                                                                                                      batchProcessIntermediateXml.SendingPrmUserUid, 
                                                                                                      NotificationSendGroup.PatientMarketing, 
                                                                                                      notificationEventCallbackDefinition, 
                                                                                                      batchProcessIntermediateXml.SendParameters.SendAsEmailAllowed, 
                                                                                                      batchProcessIntermediateXml.SendParameters.SendAsTextAllowed,
                                                                                                      batchProcessIntermediateXml.SendParameters.EmailSubject);
            NotificationStatus notificationStatus = notificationSendingService.SendNotification(notificationRequest);

            // Statuses are appended before the detail XML is saved, so if SendNotification throws,
            // the detail XML is not saved.
            SaveResultsInDetailXml(notificationStatus, detailXml, batchProcessIntermediateXml);
            batchProcessDetailPatientMarketingRepository.SaveDetailXml(batchProcessDetailUid, detailXml);
        }

        private NotificationEventCallbackDefinition CreateCallbackHandler(Guid batchProcessDetailUid)
        {
            // The callback names the handler class by its AQN string and passes the detail uid as
            // Uid1.
            var callbackAqn = PatientMarketingNotificationEventCallbackHandler.GetAqnString();
            var notificationEventCallbackDefinition = new NotificationEventCallbackDefinition
            {
                CallbackAqn = callbackAqn,
                CallbackArgs = new NotificationEventCallbackArgs { Uid1 = batchProcessDetailUid }
            };
            return notificationEventCallbackDefinition;
        }

        private void SaveResultsInDetailXml(NotificationStatus status, 
            PatientMarketingBatchDetailXml detailXml, 
            PatientMarketingBatchIntermediateXml batchProcessIntermediateXml)
        {
            // Appends each returned status in order, so an empty status list leaves the detail XML
            // unchanged apart from being saved again.
            foreach (var sendStatus in status.SendStatues)
            {
                detailXml.AddSendStatus(sendStatus);
            }
        }

        private FormattingTemplateIdentifier GetFormattingTemplate(Guid personUid, FormattingTemplateId formattingTemplateId)
        {
            return new FormattingTemplateIdentifier
                   {
                       FormattingTemplateUid = formattingTemplateId.Uid,
                       RootObjectUid = personUid,
                   };
        }

        private BatchProcessDetailDto FindBatchProcessDetail(Guid batchProcessDetailUid)
        {
            // Guid.Empty returns null without a repository read, which SendNotificationToPatient
            // treats as a missing detail.
            if (batchProcessDetailUid == Guid.Empty)
            {
                return null;
            }
            var batchProcessDetailDto = batchProcessDetailPatientMarketingRepository.Read(batchProcessDetailUid);
            return batchProcessDetailDto;
        }

        private BatchProcessDto FindBatchProcess(Guid batchProcessUid)
        {
            // Guid.Empty returns null without a repository read, which Execute reports as no valid
            // batch process.
            if (batchProcessUid == Guid.Empty)
            {
                return null;
            }
            var batchProcessDto = batchProcessPatientMarketingRepository.Read(batchProcessUid);
            return batchProcessDto;
        }

    }
}
