/*
 * Builds the arguments for emailing one patient from a send context. It loads the patient's Person
 * and collects their email addresses. It renders the body through the "email" document creator
 * from the injected factory, then reads the subject, the practice from-address and the sending
 * switch. Each missing or invalid piece throws BatchProcessDetailException, the type the
 * send-messages command in this document catches and records per patient detail.
 */
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.MessageDocument;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using System.Net.Mail;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message.EmailMessage
{
    public class SendEmailArgumentsCreator : ISendEmailArgumentsCreator
    {
        readonly IBehavioralHealthMessageDocumentCreatorFactory BehavioralHealthMessageDocumentCreatorFactory;

        public SendEmailArgumentsCreator(IBehavioralHealthMessageDocumentCreatorFactory BehavioralHealthMessageDocumentCreatorFactory)
        {
            this.BehavioralHealthMessageDocumentCreatorFactory = BehavioralHealthMessageDocumentCreatorFactory;
        }

        /// <summary>
        /// Steps run in order and stop at the first exception, so a missing Person fails before any
        /// template is rendered. FullName is not set here and stays null.
        /// </summary>
        public EmailSendAguments Create(SendMessageToPatientContext sendMessageToPatientContext)
        {
            EmailSendAguments emailSendArguments = new EmailSendAguments();

            Person person = FindPerson(sendMessageToPatientContext.ObjectContext, sendMessageToPatientContext.DetailDocument.PatientUid);
            if (person == null)
            {
                throw new BatchProcessDetailException("Patient Marketing: Unable to send email - Unable to find Person");
            }

            // Email1 and Email2 are each added only when non-empty. If both are empty the list
            // stays empty, and no exception is raised for that here.
            if (!string.IsNullOrEmpty(person.Email1))
            {
                emailSendArguments.ToEmailAddresses.Add(person.Email1);
            }
            if (!string.IsNullOrEmpty(person.Email2))
            {
                emailSendArguments.ToEmailAddresses.Add(person.Email2);
            }

            emailSendArguments.Message = CreateEmailMessage(person, sendMessageToPatientContext);
            emailSendArguments.Subject = GetSubjectForMessage(sendMessageToPatientContext);
            emailSendArguments.FromEmailAddress = GetEmailFromAddress(sendMessageToPatientContext.ObjectContext);
            emailSendArguments.IsEmailSendingEnabled = IsEmailSendingEnabled(sendMessageToPatientContext.ObjectContext);
            return emailSendArguments;
        }

        /// <summary>
        /// Asks the factory for the creator registered under "email". A null or empty result
        /// throws, with the template Uid in the exception message.
        /// </summary>
        string CreateEmailMessage(Person person, SendMessageToPatientContext sendMessageToPatientContext)
        {
            string smsDoucment = BehavioralHealthMessageDocumentCreatorFactory.GetInstanceByMessageType("email").GenerateDocument(sendMessageToPatientContext.ObjectContext, person, sendMessageToPatientContext.FormattingTemplateId);
            if (string.IsNullOrEmpty(smsDoucment))
            {
                throw new BatchProcessDetailException("Patient Marketing: Unable to send email - Unable to create email message. formattingTemplateUid: " + sendMessageToPatientContext.FormattingTemplateId.Uid);
            }
            return smsDoucment;
        }

        /// <summary>
        /// Permissions come from the permissions object for
        /// SystemGuid.StatementsBatchProcessTypeUid and are evaluated against this object context.
        /// </summary>
        bool IsEmailSendingEnabled(ObjectContext objectContext)
        {
            IBatchProcessPermissions permissions = new BatchProcessPermissionsFactory().GetPermissionsForBatchProcessType(SystemGuid.StatementsBatchProcessTypeUid);
            return permissions.IsEmailSendingEnabled(objectContext);
        }

        /// <summary>
        /// The subject comes only from the context. A null or empty subject throws rather than
        /// falling back to a default.
        /// </summary>
        string GetSubjectForMessage(SendMessageToPatientContext sendMessageToPatientContext)
        {
            string subject = sendMessageToPatientContext.Subject;
            if (string.IsNullOrEmpty(subject))
            {
                throw new BatchProcessDetailException("Patient Marketing: Unable to send email - Unable to create email message. no subject");
            }
            return subject;
        }

        /// <summary>
        /// Reads the first ListProductParameter whose ProductParameterUid is
        /// SystemGuid.ProductParameter_Practice_Email. Its StringValue is returned only if
        /// EmailAddressValidator accepts it; otherwise this throws.
        /// </summary>
        static string GetEmailFromAddress(ObjectContext objectContext)
        {
            ListProductParameterFactory productParameterFactory = new ListProductParameterFactory(objectContext);
            ListProductParameter productParameter = productParameterFactory.FindFirst("ProductParameterUid={0}", SystemGuid.ProductParameter_Practice_Email);

            string fromEmailAddress = productParameter.StringValue;
            if (new cyviRix.Framework.Util.EmailAddressValidator().IsValid(fromEmailAddress))
            {
                return fromEmailAddress;
            }
            else
            {
                throw new BatchProcessDetailException("Patient Marketing: Unable to send email - Practice Email Address is not configured or is invalid.");
            }
        }

        /// <summary>
        /// Returns the FindObject result as is; Create treats null as a missing patient and throws.
        /// </summary>
        Person FindPerson(ObjectContext objectContext, System.Guid personUid)
        {
            PersonFactory personFactory = new PersonFactory(objectContext);
            Person person = personFactory.FindObject(personUid);

            return person;
        }
    }
}
