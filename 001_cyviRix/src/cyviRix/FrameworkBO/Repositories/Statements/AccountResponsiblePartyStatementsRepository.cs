/*
 * Changes statement-notification settings for the recipients' email addresses. Both public methods
 * first join the addresses into one "; "-separated string and return quietly if it comes out null
 * or empty. The not-allowed path passes that string to a stored procedure. The allowed path only
 * writes a log line and changes nothing in the database.
 */
using System;

using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Database;

using cyviRix.FrameworkBO.Repositories.AccountResponsibleParties;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Util.Notifications.NotificationLogging;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;

using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Repositories.Statements
{
	public class AccountResponsiblePartyStatementsRepository : AccountResponsiblePartyRepository, IAccountResponsiblePartyStatementsRepository
	{
		public AccountResponsiblePartyStatementsRepository(global::FrameworkBO.MobileNeo.IDBContextProvider dbContextProvider) : base(dbContextProvider)
		{
			
		}

		public void UpdateSendStatementNotificationNotAllowed(NotificationRecipients recipients)
		{
			// The context is opened before the address check, so the early return below still
			// disposes it through the using block.
			using (ObjectContext context = DBContextProvider.GetDefaultObjectContext("AccountResponsiblePartyStatementsRepository.UpdateSendStatementNotificationNotAllowed"))
			{
                string emails = BuildListOfEmailAddresses(recipients.EmailAddresses);
                if (string.IsNullOrEmpty(emails))
                {
                    return;
                }
                DataStoreCommand dsc = new DataStoreCommand("StatementAvailableEmailUnsubscribe");
				dsc.CommandType = System.Data.CommandType.StoredProcedure;
				dsc.CommandTimeout = 300;
                dsc.AddParameter("@emails", emails);
                // The machine name is passed as @workstation, so the stored procedure receives the
                // host that made the change.
                string hostname = System.Environment.MachineName;
                dsc.AddParameter("@workstation", hostname);
                context.ExecuteNonQuery(dsc);
            }
		}

        public void UpdateSendStatementNotificationAllowed(NotificationRecipients recipients)
        {
            string emails = BuildListOfEmailAddresses(recipients.EmailAddresses);
            if (string.IsNullOrEmpty(emails))
            {
                return;
            }
            // Nothing is written to the database here; the call only logs the joined addresses.
            NotificationLogger.Current.Info("AccountResponsiblePartyStatementsRepository.UpdateSendStatementNotificationNotAllowed (No Action) " + emails + " ");

        }


        /// <summary>
        /// Example: "a@x" and "b@y" give "a@x; b@y". An empty sequence leaves the result null,
        /// which both callers treat as nothing to do.
        /// </summary>
        private string BuildListOfEmailAddresses(IEnumerable<EmailAddress> emailAddresses)
        {
            string emails = null;
            foreach (var email in emailAddresses)
            {
                if (!string.IsNullOrEmpty(emails))
                {
                    emails += "; ";
                }
                emails += email.Email;
            }
            return emails;
        }
    }
}
