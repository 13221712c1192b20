/*
 * Sends messages to a list of patients that belong to one batch process and records the outcome in
 * that batch's XML. Execute opens a top-level object context and rejects an empty patient list.
 * SendToEachPatient then loads the batch process and deserializes its intermediate XML. For each
 * patient it opens a child context, runs every sender whose IsSendMessageNeeded returns true, and
 * saves that patient's detail XML. The one intermediate XML object is passed to every sender for
 * every patient, and it is serialized back onto the batch process only after all patients are
 * done.
 */
using AppService.Core.Models.BatchProcess;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Commands
{
    /// <summary>
    /// Receiver half of the command. The factory supplies the context and senders, and the request
    /// arrives per call through Execute.
    /// </summary>
    public class SendMessagesToSelectedPatientsCommand : ICommandReceiverWithRequestDataAndResult<SendMessagesToSelectedPatientsCommandDto>
    {
        private readonly IDBContext dbContext;
        private readonly IEnumerable<IBehavioralHealthMessageSender> BehavioralHealthMessageSenders;

        public SendMessagesToSelectedPatientsCommand(IDBContext dbContext, IEnumerable<IBehavioralHealthMessageSender> BehavioralHealthMessageSenders)
        {
            this.dbContext = dbContext;
            this.BehavioralHealthMessageSenders = BehavioralHealthMessageSenders;
        }

        public ActionResult Execute(SendMessagesToSelectedPatientsCommandDto commandDto)
        {
            // The using block disposes the context when Execute returns. The empty-list check runs
            // inside it, so the context is opened even when nothing is sent.
            using (ObjectContext objectContext = dbContext.GetObjectContext("SendMessagesToSelectedPatients", true))
            {
                BatchProcessLogger.Current.Info("SendMessagesToSelectedPatientsCommand: SendMessagesForSelectedPatients - begin");

                // A null or empty SendMessagePatients list fails the command before the batch
                // process is looked up. The DTO constructor starts the list empty, so a caller
                // that adds no patients ends up here.
                if (commandDto.SendMessagePatients == null || !commandDto.SendMessagePatients.Any())
                {
                    return new ActionResult()
                    {
                        IsSuccess = false,
                        ResultMessage = "Unable to send messages to selected patients - no patients specified."
                    };
                }

                ActionResult actionResult = SendToEachPatient(objectContext, commandDto);
                BatchProcessLogger.Current.Info("SendMessagesToSelectedPatientsCommand: SendMessagesForSelectedPatients - done");

                return actionResult;
            }
        }
        /// <summary>
        /// Returns success once the loop ends, even if some patients were skipped or had errors
        /// recorded. Those cases are handled per detail and are not reported in this result.
        /// </summary>
        ActionResult SendToEachPatient(ObjectContext objectContext, SendMessagesToSelectedPatientsCommandDto commandDto)
        {
            // A Guid.Empty or unknown BatchProcessUid yields null, which fails the whole command
            // before any patient is processed.
            BatchProcess batchProcess = FindBatchProcess(objectContext, commandDto.BatchProcessUid);
            if(batchProcess==null)
            {
                return new ActionResult()
                {
                    IsSuccess = false,
                    ResultMessage = "Unable to send messages to selected patients - no valid Batch Process found."
                };
            }
            BehavioralHealthBatchIntermediateXml batchProcessIntermediateXml = new BehavioralHealthBatchProcessRepository().XmlBehavioralHealthBatchIntermediateXml(batchProcess.IntermediateXml);

            // Patients are processed in list order. Each one gets a child context built from the
            // parent and saved with SaveChanges(true, 30), so one patient's detail changes are
            // saved before the next patient starts.
            foreach (SendMessagePatient sendMessagePatient in commandDto.SendMessagePatients)
            {
                using (ObjectContext detailObjectContext = new ObjectContext(objectContext, false))
                {
                    SendRequestedMessagesToPatient(detailObjectContext, sendMessagePatient, commandDto, batchProcessIntermediateXml);
                    detailObjectContext.SaveChanges(true, 30);
                }
            }

            // If serialization returns null, the stored IntermediateXml is left as it was; the
            // parent context is saved either way.
            XElement xmlIntermediate = XElementObjectSerializer.ToXElement<BehavioralHealthBatchIntermediateXml>(batchProcessIntermediateXml);
            if (xmlIntermediate != null)
            {
                batchProcess.IntermediateXml = xmlIntermediate.ToString();
            }
            objectContext.SaveChanges(true, 30);

            return new ActionResult()
            {
                IsSuccess = true,
            };
        }

        /// <summary>
        /// A detail Uid that is empty or not found skips the patient without any error. A
        /// BatchProcessDetailException from a sender is caught here and recorded on that detail, so
        /// one patient's failure does not stop the loop. Any other exception type propagates out of
        /// Execute.
        /// </summary>
        void SendRequestedMessagesToPatient(ObjectContext objectContext, SendMessagePatient sendMessagePatient, SendMessagesToSelectedPatientsCommandDto commandDto, BehavioralHealthBatchIntermediateXml batchProcessIntermediateXml)
        {
            BatchProcessDetail batchProcessDetail = FindBatchProcessDetail(objectContext, sendMessagePatient.BatchProcessDetailUid);
            if (batchProcessDetail == null) return;

            BehavioralHealthBatchDetailXml batchProcessDetailXml = new BehavioralHealthBatchProcessRepository().XmlToBehavioralHealthBatchDetailDocument(batchProcessDetail.DetailXml);
            try
            {
                // Senders are filtered per patient, so a patient may get zero, one or several
                // kinds of message. Selected senders run in the injected collection's order and
                // share one detail XML object.
                foreach (IBehavioralHealthMessageSender behavioralHealthMessageSender in BehavioralHealthMessageSenders.Where(sender=>sender.IsSendMessageNeeded(sendMessagePatient, commandDto)))
                {
                    behavioralHealthMessageSender.SendMessage(objectContext, commandDto, batchProcessDetailXml, batchProcessIntermediateXml);
                }

                // Reached only if every selected sender succeeded. When one throws, the in-memory
                // changes to batchProcessDetailXml are not serialized, and the error is recorded
                // instead.
                XElement xmlDetail = XElementObjectSerializer.ToXElement<BehavioralHealthBatchDetailXml>(batchProcessDetailXml);
                if (xmlDetail != null)
                {
                    batchProcessDetail.DetailXml = xmlDetail.ToString();
                }
            }
            catch (BatchProcessDetailException batchProcessDetailException)
            {
                // The caller saves the child context after this method returns, which stores
                // whatever this call sets on the detail.
                BatchProcessDetailError.SetErrorFromException(batchProcessDetail, batchProcessDetailException, null);
            }
        }

        /// <summary>
        /// Guid.Empty returns null without a lookup. Otherwise the FindObject result is returned,
        /// and a null from it is treated by the caller as a missing detail.
        /// </summary>
        BatchProcessDetail FindBatchProcessDetail(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            if (batchProcessDetailUid == System.Guid.Empty) return null;

            BatchProcessDetailFactory batchProcessDetailFactory = new BatchProcessDetailFactory(objectContext);
            BatchProcessDetail batchProcessDetail = batchProcessDetailFactory.FindObject(batchProcessDetailUid);
            return batchProcessDetail;
        }
        /// <summary>
        /// Same pattern as FindBatchProcessDetail: Guid.Empty returns null without a lookup, and a
        /// not-found result is null.
        /// </summary>
        BatchProcess FindBatchProcess(ObjectContext objectContext, Guid batchProcessUid)
        {
            if (batchProcessUid == Guid.Empty) return null;
            BatchProcessFactory factory = new BatchProcessFactory(objectContext);
            BatchProcess batchProcess = factory.FindObject(batchProcessUid);
            return batchProcess;
        }
    }

    /// <summary>
    /// The request for the command: the batch to update, a formatting template for each of the
    /// portal, text and email kinds, an email subject, and the patients to message.
    /// </summary>
    public class SendMessagesToSelectedPatientsCommandDto
    {
        public SendMessagesToSelectedPatientsCommandDto()
        {
            // The list starts non-null so callers can add patients at once. Execute still checks
            // for null because the setter can replace the list.
            SendMessagePatients = new List<SendMessagePatient>();
        }
        public Guid BatchProcessUid { get; set; }
        public FormattingTemplateId PortalFormattingTemplateId { get; set; }
        public FormattingTemplateId TextFormattingTemplateId { get; set; }
        public FormattingTemplateId EmailFormattingTemplateId { get; set; }
        public string Subject { get; set; }
        public List<SendMessagePatient> SendMessagePatients { get; set; }
    }
}
