/*
 * Records patient-marketing email opt-outs and texting subscription changes. Recipient email
 * addresses or phone numbers are joined into one "; "-separated string and passed to a stored
 * procedure, together with the machine name as the workstation. Email supports unsubscribing only.
 * Texting has public subscribe and unsubscribe methods that both call one private method with a
 * flag. Each call opens its own object context, and no command runs when the joined list is empty.
 */
using System.Collections.Generic;
using System.Data;
using FrameworkBO.Server.Repositories.Persons;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using Neo.Core;
using Neo.Database;

namespace FrameworkBO.Server.Repositories.PatientMarketing
{
    public class PersonPatientMarketingRepository : PersonRepository, IPersonPatientMarketingRepository
    {
        public PersonPatientMarketingRepository(IAppServerDbContext appServerDbContext) : base(appServerDbContext)
        {
        }

        public void UnsubscribeFromPatientMarketingEmail(NotificationRecipients recipients)
        {
            using (ObjectContext objectContext = AppServerDbContext.GetDefaultObjectContext(nameof(PersonPatientMarketingRepository) + ".UpdatePersonEmailAllowed"))
            {
                string emailStrings = BuildListOfEmailAddresses(recipients.EmailAddresses);
                // Returning here still disposes the context through the using block; no database
                // call is made for a recipient set without addresses.
                if (string.IsNullOrEmpty(emailStrings))
                    return;

                DataStoreCommand sqlCommand = new DataStoreCommand("PatientMarketingEmailUnsubscribe")
                {
                    CommandType = CommandType.StoredProcedure,
                    CommandTimeout = 300
                };

                sqlCommand.AddParameter("@emails", emailStrings);
                // The workstation parameter is the name of the machine running this server code,
                // not the client's.
                sqlCommand.AddParameter("@workstation", System.Environment.MachineName);

                objectContext.ExecuteNonQuery(sqlCommand);
            }
        }

        public void UnsubscribeFromPatientMarketingTexting(NotificationRecipients recipients)
        {
                SubscribePatientMarketingTexting(recipients, false);
        }
        public void SubscribeToPatientMarketingTexting(NotificationRecipients recipients)
        {
            SubscribePatientMarketingTexting(recipients, true);
        }
        private void SubscribePatientMarketingTexting(NotificationRecipients recipients,bool subscribeState)
        {
            using (ObjectContext objectContext = AppServerDbContext.GetDefaultObjectContext(nameof(PersonPatientMarketingRepository) + ".UpdatePersonTextingAllowed"))
            {
                string smsMessageString = BuildListOfPhoneNumbers(recipients.PhoneNumbers);
                if (string.IsNullOrEmpty(smsMessageString))
                    return;

                DataStoreCommand sqlCommand = new DataStoreCommand("[PatientMarketingTextingSetSubscription]")
                {
                    CommandType = CommandType.StoredProcedure,
                    CommandTimeout = 300
                };

                sqlCommand.AddParameter("@PhoneNumbers", smsMessageString);
                sqlCommand.AddParameter("@workstation", System.Environment.MachineName);
                sqlCommand.AddParameter("@Subscribe", subscribeState);

                objectContext.ExecuteNonQuery(sqlCommand);
            }
        }

        /// <summary>
        /// Starts from null so the first address gets no leading separator. An empty sequence
        /// returns null, which the caller treats as nothing to send.
        /// </summary>
        string BuildListOfEmailAddresses(IEnumerable<EmailAddress> emailAddresses)
        {
            string emailStrings = null;

            foreach (EmailAddress emailAddress in emailAddresses)
            {
                if (!string.IsNullOrEmpty(emailStrings))
                    emailStrings += "; ";

                emailStrings += emailAddress.Email;
            }

            return emailStrings;
        }

        /// <summary>
        /// Same joining rule as for email: "; " between entries, null for an empty list, so the
        /// result for one number is that number alone.
        /// </summary>
        string BuildListOfPhoneNumbers(List<string> phones)
        {
            string stringPhones = null;

            foreach (string phone in phones)
            {
                if (!string.IsNullOrEmpty(stringPhones))
                    stringPhones += "; ";

                stringPhones += phone;
            }

            return stringPhones;
        }
    }
}
