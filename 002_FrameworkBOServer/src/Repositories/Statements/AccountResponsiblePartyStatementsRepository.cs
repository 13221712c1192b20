/*
 * Handles statement-notification opt-out and opt-in requests for a set of email recipients. Both
 * public methods first join the recipients' addresses into one "; "-separated string and stop when
 * the result is null or empty. The opt-out path runs the StatementAvailableEmailUnsubscribe stored
 * procedure inside its own object context, passing that string and the server's machine name. The
 * opt-in path does not touch the database and only writes an info entry to the notification log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using cyviRix.FrameworkBO.Repositories.AccountResponsibleParties;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using Neo.Core;
using Neo.Database;
using Environment = System.Environment;

namespace FrameworkBO.Server.Repositories.Statements
{
    public class AccountResponsiblePartyStatementsRepository
    :   AccountResponsiblePartyRepository
    ,   IAccountResponsiblePartyStatementsRepository
    {
        public AccountResponsiblePartyStatementsRepository(
            IAppServerDbContext appServerDbContext)
        :   base(
                appServerDbContext)
        {
        }

        public void UpdateSendStatementNotificationNotAllowed(
            NotificationRecipients recipients)
        {
            // The context is opened before the address list is built, so an empty list still opens
            // and disposes a context before returning.
            using (
                ObjectContext objectContext
                =   AppServerDbContext
                    .GetDefaultObjectContext(
                        $"{nameof(AccountResponsiblePartyStatementsRepository)}.{nameof(UpdateSendStatementNotificationNotAllowed)}"))
            {
                string emailAddressesString
                =   BuildListOfEmailAddresses(
                        recipients
                        .EmailAddresses);

                if (string.IsNullOrEmpty(
                        emailAddressesString))
                {
                    return;
                }

                // Runs as a stored procedure with a command timeout of 300, well above the 30
                // passed to SaveChanges elsewhere in these repositories.
                DataStoreCommand dataStoreCommand
                =   new DataStoreCommand(
                        "StatementAvailableEmailUnsubscribe")
                    {
                        CommandType     =   CommandType.StoredProcedure,
                        CommandTimeout  =   300
                    };

                dataStoreCommand
                    .AddParameter(
                        "@emails",
                        emailAddressesString);
                // The executing machine's name goes along as the @workstation parameter.
                dataStoreCommand
                    .AddParameter(
                        "@workstation",
                        Environment
                        .MachineName);

                objectContext
                    .ExecuteNonQuery(
                        dataStoreCommand);
            }
        }

        /// <summary>
        /// Writes nothing to the database. A non-empty address list produces one info log line
        /// marked "(No Action)" that includes the joined addresses.
        /// </summary>
        public void UpdateSendStatementNotificationAllowed(
            NotificationRecipients recipients)
        {
            string emailAddressesString
            =   BuildListOfEmailAddresses(
                    recipients
                    .EmailAddresses);

            if (string.IsNullOrEmpty(
                    emailAddressesString))
            {
                return;
            }

            NotificationLogger
                .Current
                .Info(
                    $"{nameof(AccountResponsiblePartyStatementsRepository)}.{nameof(UpdateSendStatementNotificationNotAllowed)} (No Action) {emailAddressesString} ");
        }

        /// <summary>
        /// Returns null, not an empty string, when the sequence has no items, and a null sequence
        /// makes the foreach throw. The separator is added only once the string is non-empty, so
        /// emails "a" and "b" give "a; b". A leading null or empty Email leaves the string empty,
        /// so no stray "; " appears before the next address.
        /// </summary>
        private string BuildListOfEmailAddresses(
            IEnumerable<EmailAddress> emailAddresses)
        {
            string emailAddressesString
            =   null;
            
            foreach (
                EmailAddress emailAddress
                in  emailAddresses
            )
            {
                if (!string.IsNullOrEmpty(
                        emailAddressesString))
                {
                    emailAddressesString
                    +=  "; ";
                }

                emailAddressesString
                +=  emailAddress.Email;
            }

            return emailAddressesString;
        }
    }
}
