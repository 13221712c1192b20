/*
 * Changes patient-marketing email and text-message subscriptions for a set of recipients by
 * calling stored procedures. Each method joins the recipients' email addresses or phone numbers
 * into one semicolon-separated string and skips the database call when that string is empty.
 * Otherwise it runs the procedure with the joined list and the local machine name. Texting
 * subscribe and unsubscribe share one helper that differs only in the value sent as @Subscribe,
 * while email supports only unsubscribing.
 */
using System.Collections.Generic;
using System.Data;
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Persons;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Database;

namespace cyviRix.FrameworkBO.Repositories.PatientMarketing
{
    public class PersonPatientMarketingRepository : PersonRepository, IPersonPatientMarketingRepository
    {
        public PersonPatientMarketingRepository(IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {
        }

        public void UnsubscribeFromPatientMarketingEmail(NotificationRecipients recipients)
        {
            using (ObjectContext objectContext = DBContextProvider.GetDefaultObjectContext("PersonPatientMarketingRepository.UpdatePersonEmailAllowed"))
            {
                // The early return below happens inside the using block, so the context is still
                // disposed when there is nothing to send.
                string addresses = BuildListOfEmailAddresses(recipients.EmailAddresses);
                if(string.IsNullOrEmpty(addresses))
                    return;

                var cmd = new DataStoreCommand("PatientMarketingEmailUnsubscribe");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 300;
                cmd.AddParameter("@emails", addresses);
                // The workstation value is the name of the machine running this code, not anything
                // taken from the recipient.
                cmd.AddParameter("@workstation", System.Environment.MachineName);
                objectContext.ExecuteNonQuery(cmd);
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

        /// <summary>
        /// Sends true to subscribe and false to unsubscribe, and builds the phone list the same way
        /// in both cases.
        /// </summary>
        void SubscribePatientMarketingTexting(NotificationRecipients recipients, bool subscribeState)
        {
            using (ObjectContext objectContext = DBContextProvider.GetDefaultObjectContext("PersonPatientMarketingRepository.UpdatePersonTextingAllowed"))
            {
                string phones = BuildListOfPhoneNumbers(recipients.PhoneNumbers);
                if (string.IsNullOrEmpty(phones))
                    return;

                var cmd = new DataStoreCommand("[PatientMarketingTextingSetSubscription]");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 300;
                cmd.AddParameter("@PhoneNumbers", phones);
                cmd.AddParameter("@workstation", System.Environment.MachineName);
                cmd.AddParameter("@Subscribe", subscribeState);
                objectContext.ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Puts "; " between items, so entries A and B give "A; B". With no entries the result is
        /// null, and when every entry is empty it is an empty string. In both cases the caller's
        /// IsNullOrEmpty check skips the stored procedure.
        /// </summary>
        string BuildListOfEmailAddresses(IEnumerable<EmailAddress> emailAddresses)
        {
            string addresses = null;
            foreach (var emailAddress in emailAddresses)
            {
                if (!string.IsNullOrEmpty(addresses))
                    addresses += "; ";
                addresses += emailAddress.Email;
            }
            return addresses;
        }

        /// <summary>
        /// Uses the same joining rule as the email list, applied to raw phone strings.
        /// </summary>
        string BuildListOfPhoneNumbers(List<string> phones)
        {
            string phoneStr = null;
            foreach (string phone in phones)
            {
                if (!string.IsNullOrEmpty(phoneStr))
                    phoneStr += "; ";
                phoneStr += phone;
            }
            return phoneStr;
        }
    }
}
