/*
 * Loads each person's preferred contact details (name, two emails, four phones, SMS/email choices
 * and per-channel messaging flags) from the GetPreferredContacts stored procedure and maps each
 * returned row to a Notification. Both public methods send their person ids as one comma-separated
 * string in @PersonUidList. GetPersonContactList maps the rows inline. GetPersonContact passes a
 * single id through RunQuery, whose mapping also fills the two email messaging flags. Each call
 * opens and disposes its own SqlConnection, so the class keeps no state between calls.
 */
using Dapper;
using FrameworkBO.Util.NotificationService;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace cyviRix.FrameworkBO.Util.NotificationService
{
    public class PersonContactListService : IPersonContactListService
    {
        public PersonContactListService() { }

        /// <summary>
        /// Returns one Notification per row the procedure yields, in the procedure's order, which
        /// need not match PatientIds.
        /// </summary>
        public List<Notification> GetPersonContactList(IDBContext idbContext, SendNotification sendDto)
        {
            List<Notification> notifications = new List<Notification>();

            var dynamicParameters = new DynamicParameters();
            // Ids become one list parameter, e.g. ids a and b give "a,b". A null PatientIds makes
            // string.Join throw ArgumentNullException before any connection is opened.
            string personUids = string.Join(",", sendDto.PatientIds);

            dynamicParameters.Add("@PersonUidList", personUids);
            using (SqlConnection sqlConnection = new SqlConnection(idbContext.ConnectString))
            {
                // Dapper's non-generic Query returns dynamic rows, so each property below is read
                // by column name and converted at runtime. Row values are cast to the Notification
                // property types only during assignment.
                var results = sqlConnection.Query("GetPreferredContacts", param: dynamicParameters, commandType: CommandType.StoredProcedure);
                foreach (var result in results)
                {
                    var notification = new Notification
                    {
                        PersonUid = result.PersonUid,
                        SendSms = result.SendSms,                        
                        SendEmail = result.SendEmail,
                        PersonFName = result.FirstName,
                        PersonMName = result.MiddleName,
                        PersonLName = result.LastName,
                        Email1 = result.Email1,
                        Email2 = result.Email2,
                        Phone1 = result.Computed_Phone1_PhoneNumber,
                        Phone2 = result.Computed_Phone2_PhoneNumber,
                        Phone3 = result.Computed_Phone3_PhoneNumber,
                        Phone4 = result.Computed_Phone4_PhoneNumber,
                        AllowPhone1 = result.Phone1MessagingAllowed,
                        AllowPhone2 = result.Phone2MessagingAllowed,
                        AllowPhone3 = result.Phone3MessagingAllowed,
                        AllowPhone4 = result.Phone4MessagingAllowed,
                    };
                    notifications.Add(notification);
                }
            }

            return notifications;
        }

        /// <summary>
        /// Returns the first matching contact, or null when the procedure returns no row for this
        /// id.
        /// </summary>
        public Notification GetPersonContact(IDBContext dbContext, Guid patientUid)
        {
            var dynamicParameters = new DynamicParameters();
            // A single Guid goes in the same list parameter the list method uses, as a one-item
            // list in the default hyphenated format.
            string personUids = patientUid.ToString();

            dynamicParameters.Add("@PersonUidList", personUids);

            var notificationGroup = RunQuery(dbContext, dynamicParameters);

            if (!notificationGroup.Any())
            {
                return null;
            }

            // Only the first row is used. Any further rows for the same id are dropped.
            return notificationGroup[0];
        }

        /// <summary>
        /// Shared query-and-map step used by GetPersonContact. It returns an empty list, never
        /// null, when nothing matches.
        /// </summary>
        private List<Notification> RunQuery(IDBContext dbContext, DynamicParameters dynamicParameters)
        {
            List<Notification> notifications = new List<Notification>();


            using (SqlConnection sqlConnection = new SqlConnection(dbContext.ConnectString))
            {
                var results = sqlConnection.Query("GetPreferredContacts", param: dynamicParameters, commandType: CommandType.StoredProcedure);
                // This mapping is the only one here that sets AllowEmail1 and AllowEmail2, from
                // the Email1MessagingAllowed and Email2MessagingAllowed columns.
                notifications.AddRange(results.Select(result => new Notification
                {
                    PersonUid = result.PersonUid,
                    SendSms = result.SendSms,                    
                    SendEmail = result.SendEmail,
                    PersonFName = result.FirstName,
                    PersonMName = result.MiddleName,
                    PersonLName = result.LastName,
                    Email1 = result.Email1,
                    Email2 = result.Email2,
                    Phone1 = result.Computed_Phone1_PhoneNumber,
                    Phone2 = result.Computed_Phone2_PhoneNumber,
                    Phone3 = result.Computed_Phone3_PhoneNumber,
                    Phone4 = result.Computed_Phone4_PhoneNumber,
                    AllowPhone1 = result.Phone1MessagingAllowed,
                    AllowPhone2 = result.Phone2MessagingAllowed,
                    AllowPhone3 = result.Phone3MessagingAllowed,
                    AllowPhone4 = result.Phone4MessagingAllowed,
                    AllowEmail1 = result.Email1MessagingAllowed,
                    AllowEmail2 = result.Email2MessagingAllowed,
                }));
            }
            return notifications;
        }
    }
}
