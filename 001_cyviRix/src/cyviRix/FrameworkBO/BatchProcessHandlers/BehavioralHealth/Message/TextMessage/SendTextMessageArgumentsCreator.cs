/*
 * Builds the text-message arguments for the patient named by the detail document. Create loads the
 * Person by uid and renders the message through the "text" document creator with the context's
 * template. It then gathers the numbers allowed for messaging and reads the text-sending
 * permission. A missing person or an empty rendered text throws BatchProcessDetailException, so no
 * number is collected and the per-patient sender sends nothing.
 */
using cyviRix.Framework.Exceptions;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.MessageDocument;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message.TextMessage
{
    public class SendTextMessageArgumentsCreator : ISendTextMessageArgumentsCreator
    {
        private readonly IBehavioralHealthMessageDocumentCreatorFactory BehavioralHealthMessageDocumentCreatorFactory;

        public SendTextMessageArgumentsCreator(IBehavioralHealthMessageDocumentCreatorFactory BehavioralHealthMessageDocumentCreatorFactory)
        {
            this.BehavioralHealthMessageDocumentCreatorFactory = BehavioralHealthMessageDocumentCreatorFactory;
        }

        public TextMessageSendArguments Create(SendMessageToPatientContext sendMessageToPatientContext)
        {
            TextMessageSendArguments textMessageSendArguments = new TextMessageSendArguments();
            Person person = FindPerson(sendMessageToPatientContext.ObjectContext, sendMessageToPatientContext.DetailDocument.PatientUid);
            if (person == null)
            {
                throw new BatchProcessDetailException("SendText - Unable to find Person");
            }

            // Rendering comes before the number list, so a template that yields nothing stops the
            // send before any phone data is read.
            textMessageSendArguments.Message = CreateTextMessage(person, sendMessageToPatientContext);
            textMessageSendArguments.DestinationPhoneNumbers = CreateListOfDestinationPhoneNumbers(person);
            textMessageSendArguments.IsTextMessageSendingEnabled = IsTextMessageSendingEnabled(sendMessageToPatientContext.ObjectContext);
            return textMessageSendArguments;
        }

        private string CreateTextMessage(Person person, SendMessageToPatientContext sendMessageToPatientContext)
        {
            string documentText = BehavioralHealthMessageDocumentCreatorFactory.GetInstanceByMessageType("text").GenerateDocument(sendMessageToPatientContext.ObjectContext, person, sendMessageToPatientContext.FormattingTemplateId);

            if (string.IsNullOrEmpty(documentText))
            {
                throw new BatchProcessDetailException("SendText - Unable to create text message. formattingTemplateUid: " + sendMessageToPatientContext.FormattingTemplateId.Uid);
            }
            return documentText;
        }

        /// <summary>
        /// Checks Phone1 to Phone4 in that order, adding a number only when its messaging flag is
        /// true and the number is non-empty; a null phone is treated as empty. For example, Phone1
        /// allowed with a number, Phone2 not allowed and Phone3 allowed but blank give a one-entry
        /// list. The same number allowed on two slots appears twice and is sent twice.
        /// </summary>
        private List<string> CreateListOfDestinationPhoneNumbers(Person person)
        {
            var destinationPhoneNumbers = new List<string>();

            if (person.Phone1MessagingAllowed)
            {
                if (!string.IsNullOrEmpty(person.Phone1?.PhoneNumber))
                {
                    destinationPhoneNumbers.Add(person.Phone1.PhoneNumber);
                }
            }
            if (person.Phone2MessagingAllowed)
            {
                if (!string.IsNullOrEmpty(person.Phone2?.PhoneNumber))
                {
                    destinationPhoneNumbers.Add(person.Phone2.PhoneNumber);
                }
            }
            if (person.Phone3MessagingAllowed)
            {
                if (!string.IsNullOrEmpty(person.Phone3?.PhoneNumber))
                {
                    destinationPhoneNumbers.Add(person.Phone3.PhoneNumber);
                }
            }
            if (person.Phone4MessagingAllowed)
            {
                if (!string.IsNullOrEmpty(person.Phone4?.PhoneNumber))
                {
                    destinationPhoneNumbers.Add(person.Phone4.PhoneNumber);
                }
            }
            return destinationPhoneNumbers;
        }

        /// <summary>
        /// A new permissions factory is made on each call, and the permission is read for the batch
        /// process type SystemGuid.StatementsBatchProcessTypeUid with the given object context.
        /// </summary>
        private bool IsTextMessageSendingEnabled(ObjectContext objectContext)
        {
            var batchProcessPermissionsFactory = new BatchProcessPermissionsFactory();
            var batchProcessPermissions = batchProcessPermissionsFactory.GetPermissionsForBatchProcessType(SystemGuid.StatementsBatchProcessTypeUid);
            var isTextMessageSendingEnabled = batchProcessPermissions.IsTextMessageSendingEnabled(objectContext);
            return isTextMessageSendingEnabled;
        }

        /// <summary>
        /// Create treats a null result here as a missing person and throws.
        /// </summary>
        private Person FindPerson(ObjectContext objectContext, Guid personUid)
        {
            var personFactory = new PersonFactory(objectContext);
            var person = personFactory.FindObject(personUid);
            return person;
        }
    }
}
