/*
 * Builds and sends the "statement available" email for one statement batch detail. The static
 * TrySend creates an instance through the private constructor and calls Initialize. Initialize
 * loads the detail, takes the sender from a product parameter and the recipient from the
 * responsible party's person, and renders an HTML body from a template. The base EmailMessage then
 * sends the mail using the overridden MailFrom, MailTo, Subject, Body and IsBodyHtml properties.
 * Failed initialization writes an audit row and returns false. When email sending is disabled for
 * the statements batch type, TrySend reports success without sending.
 */
using System;
using System.Collections.Generic;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.GenericBusinessObject;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;

namespace cyviRix.FrameworkBO.Util.Email
{
    public class StatementEmailMessage : EmailMessage
    {
        /// <summary>
        /// Returns true when the mail was sent or when sending is disabled, and false when
        /// initialization or the base send fails; isInvalidMessage then carries the reason. Throws
        /// DeveloperException when the detail uid is not found or the responsible party has no
        /// person.
        /// </summary>
        public static bool TrySend(ObjectContext objectContext, IEmailSvcFactory emailSvcFactory, Guid statementBatchDetailUid, out string isInvalidMessage)
        {
            // Built from the same server and database so that the audit write and the base send
            // can open their own contexts.
            var dbContext = new DBContext(objectContext.DbDataStore.DatabaseServer, objectContext.DbDataStore.Database);

            StatementEmailMessage statementEmailMessage = new StatementEmailMessage(emailSvcFactory);

            var isValidAndInitialized = statementEmailMessage.Initialize(objectContext, statementBatchDetailUid, out isInvalidMessage);
            if (!isValidAndInitialized)
            {
                var audit = $"Statement Notification Email Invalid: {isInvalidMessage}";
                // The audit row is saved in a separate context, so it is written regardless of
                // what the caller's objectContext later saves.
                WriteAudit(dbContext, audit);
                BatchProcessLogger.Current.Error("StatementEmailMessage: Initialize failed {0}", isInvalidMessage);
                return false;
            }

            // Checked only after Initialize, so invalid data is still audited and reported as a
            // failure even when sending is disabled.
            var batchProcessPermissions = new BatchProcessPermissionsFactory().GetPermissionsForBatchProcessType(SystemGuid.StatementsBatchProcessTypeUid);
            if (!batchProcessPermissions.IsEmailSendingEnabled(objectContext))
            {
                // success if we couldn't send because email sending is not enabled
                isInvalidMessage = "";
                BatchProcessLogger.Current.Info("StatementEmailMessage: email sending not enabled for test customers FROM {0} TO: {1}", statementEmailMessage.MailFrom, statementEmailMessage.MailTo);
                return true;
            }

            // Calls the base instance TrySend, which overwrites isInvalidMessage with its own
            // result.
            var success = statementEmailMessage.TrySend(dbContext, out isInvalidMessage);
            if (success)
            {
                BatchProcessLogger.Current.Info("StatementEmailMessage: email sent FROM {0} TO: {1}", statementEmailMessage.MailFrom, statementEmailMessage.MailTo);
                return true;
            }

            // Send failures are logged at Info level, while initialization failures above use
            // Error.
            BatchProcessLogger.Current.Info("StatementEmailMessage: Unable to send email FROM {0} TO: {1} {2}", statementEmailMessage.MailFrom, statementEmailMessage.MailTo, isInvalidMessage);
            return false;
        }

        /// <summary>
        /// Opens and disposes its own ObjectContext. It creates one audit record of type "user",
        /// stamped with this machine's name, and saves it immediately.
        /// </summary>
        private static void WriteAudit(IDBContext dbContext, string description)
        {
            using (ObjectContext oc = dbContext.GetObjectContext("StatementEmailMessage.WriteAudit", true))
            {
                var auditFactory = new AuditFactory(oc);
                var audit = auditFactory.CreateObject();
                audit.Type = "user";
                audit.Workstation = System.Environment.MachineName;
                audit.Description = description;
                oc.SaveChanges(true, 30);
            }
        }

        private StatementEmailMessage(IEmailSvcFactory emailSvcFactory) : base(emailSvcFactory)
        {

        }

        /// <summary>
        /// The steps run in order and stop at the first problem, leaving later fields empty. On
        /// failure, isInvalidMessage holds the reason.
        /// </summary>
        private bool Initialize(ObjectContext objectContext, Guid statementBatchDetailUid, out string isInvalidMessage)
        {
            isInvalidMessage = string.Empty;
            var or = new StatementBatchDetailFactory(objectContext).FindObject(statementBatchDetailUid);
            if (or == null)
            {
                // An unknown uid throws instead of returning false, because the caller is expected
                // to pass an existing detail.
                throw new Framework.Exceptions.DeveloperException("StatementEmailMessage.IsValidAndInitialized expects a valid statementBatchDetailUid");
            }

            _mailFrom = GetMailFrom(objectContext);
            // GetMailFrom returns empty for an address that fails validation, so a malformed
            // address gets the same "not defined" message.
            if (string.IsNullOrEmpty(_mailFrom))
            {
                isInvalidMessage = "Mail From not defined in Product Parameters";
                return false;
            }

            // The reason text comes from the person's GetEmailAddress; an empty address ends
            // initialization with that reason.
            _mailTo = GetMailTo(or, out isInvalidMessage);
            if (string.IsNullOrEmpty(_mailTo))
            {
                return false;
            }

            // Renders the default responsible-party statement template for the account responsible
            // party, with the statement detail supplied as an extra business object.
            _body = FormattingTemplateUtilities.BuildContent(
                objectContext,
                SystemGuid.DefaultPortalAccountResponsiblePartyStatementEmailTemplate,
                or.AccountResponsiblePartyUid,
                new List<GenericBusinessObject> { new GenericBusinessObject { BusinessObjectType = typeof(StatementBatchDetail), Uid = or.StatementBatchDetailUid } });

            return true;
        }

        private static string GetMailFrom(ObjectContext objectContext)
        {
            var listProductParameterFactory = new ListProductParameterFactory(objectContext);
            // Reads the practice "from" address parameter by uid; only a value that passes
            // IsValidEmail is returned.
            var listProductParameter = listProductParameterFactory.FindFirst("ProductParameterUid={0}", SystemGuid.ProductParameter_Practice_From_Email);
            var email = listProductParameter.StringValue;
            if (EmailMessage.IsValidEmail(email))
            {
                return email;
            }

            return string.Empty;
        }

        private static string GetMailTo(StatementBatchDetail statementBatchDetail, out string isInvalidMessage)
        {
            var person = statementBatchDetail.AccountResponsibleParty.Person;
            if (person == null)
            {
                // A missing person is treated as a programming error, not as invalid data, so it
                // throws instead of setting a message.
                throw new DeveloperException("StatementEmailMessage.getMailTo expects a valid person in statementBatchDetail");
            }

            var mailTo = person.GetEmailAddress(out isInvalidMessage);
            return mailTo;
        }

        /// <summary>
        /// These overrides are read by the base class when it sends; they hold what Initialize
        /// stored.
        /// </summary>
        protected override string MailFrom
        {
            get { return _mailFrom; }
        }

        protected override string MailTo
        {
            get { return _mailTo; }
        }

        protected override string Subject
        {
            get { return "Your Online Statement is Available"; }
        }

        protected override string Body
        {
            get { return _body; }
        }

        protected override bool IsBodyHtml
        {
            // The template output is sent as HTML.
            get { return true;}
        }

        /// <summary>
        /// Start empty and are filled only by Initialize, in the order from, to, then body.
        /// </summary>
        private string _mailFrom = string.Empty;
        private string _mailTo = string.Empty;
        private string _body = string.Empty;
    }
}
