/*
 * Sends a routine task message when a patient portal account cannot be authenticated.
 * AuthenticateAccountFailed opens one object context and looks up the active patient for the
 * person. It builds a description from that patient's name, external ID and birth date, and
 * addresses the message to the single given user. The injected creator adds the message to that
 * context, and the context is then saved.
 */
using System;
using Neo.Core;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.FrameworkBO.Messages;
using System.Text;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.InteliChart.Messages
{
    public class IcAuthenticateAccountFailure : IIcAuthenticateAccountFailure
    {
        /// <summary>
        /// Source of the object context that AuthenticateAccountFailed opens, uses and disposes on
        /// each call.
        /// </summary>
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly ITaskMessageCreator _taskMessageCreator;

        public IcAuthenticateAccountFailure(IAppServerDbContext dbContextProvider, ITaskMessageCreator taskMessageCreator)
        {
            _dbContextProvider = dbContextProvider;
            _taskMessageCreator = taskMessageCreator;
        }
        
        public void AuthenticateAccountFailed(Guid personUid, Guid userUid)
        {
            // One context serves the patient lookup, the task creation and the save, so
            // SaveChanges commits everything in a single step. The using block disposes the
            // context afterwards, even if a step throws.
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("AuthenticateAccountFailed"))
            {

                var msg = "Unable to authenticate patient. Please log into Premium Practice Portal to complete authentication.";

                // Description is null when no active patient matches personUid. The fixed text
                // goes into MessageDetails, and userUid is the only recipient.
                var taskCreator = new TaskMessageCreator.TaskMessageCreatorDto()
                {
                    Description = CreateMessageDescription(objectContext, "", personUid),
                    MessageDetails = msg,
                    Urgency = SystemGuid.MessageUrgency_Routine,
                    NotificationRecipients = GetRecipients(userUid)
                };

                _taskMessageCreator.CreateTaskMessage(objectContext, taskCreator);
                // Runs only after CreateTaskMessage has added the message, so the save includes
                // it.
                objectContext.SaveChanges();
            }
        }

        /// <summary>
        /// Returns null if no active patient exists. Otherwise it returns header plus Name(...),
        /// ExternalID(...) and DoB(...), with the birth date in the current culture's short date
        /// pattern.
        /// </summary>
        private string CreateMessageDescription(ObjectContext objectContext, string header, Guid personUid)
        {
            var patient = FindPatient(objectContext, personUid);
            if (patient == null) return null;

            var msgDescription = new StringBuilder(header);
            msgDescription.Append("Unable to Authenticate Patient Portal Account For: Name(" + patient.Person.FullName + ") ");
            msgDescription.Append("ExternalID(" + patient.ExternalID + ") ");
            msgDescription.Append("DoB(" + patient.Person.Birthdate.ToShortDateString() + ")");

            return msgDescription.ToString();
        }

        private TaskMessageNotificationRecipients GetRecipients(Guid userUid)
        {
            var recipients = new TaskMessageNotificationRecipients();
            recipients.Users.Add(userUid);

            return recipients;
        }

        private Patient FindPatient(ObjectContext objectContext, Guid personUid)
        {
            // The filter skips rows with Inactive set and takes the first matching patient for the
            // person.
            return new PatientFactory(objectContext).FindFirst("PersonUid = {0} and Inactive = 0", personUid);
        }
    }
}
