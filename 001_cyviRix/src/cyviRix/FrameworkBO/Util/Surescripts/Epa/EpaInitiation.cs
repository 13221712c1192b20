/*
 * Runs an ePA initiation for one visit medication, creating a new PrescribeClientService on each
 * call. Validate returns the service's verdict and puts its errors on a timestamped message.
 * PostePARequest sends the transport. On success it copies the medication's ePA message ID into a
 * local message. On failure it sets the ePA status to SentFailed and the medication status to
 * NotPrescribed, with the plain-text errors. EPAInitiationMessage renders its error strings either
 * as an HTML page or as space-joined text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using cyviRix.Prm.BusinessObject.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.FrameworkBO.Services.NCPDP;

namespace cyviRix.FrameworkBO.Util.Surescripts.Epa
{
    public class EpaInitiation
    {
        #region private fields
        private readonly ICurrentUserBase _currentUser;
        private IPrescribeClientService _prescribeClientService;
        #endregion

        #region protected fields
        protected RelVisitMedication relVisitMedication;
        #endregion

        public EpaInitiation(IEpaCommonServiceBase epaCommonService, 
            ICurrentUserBase currentUser,
            Neo.Core.ObjectContext objectContext,
            RelVisitMedication relVisitMedication)
        {
            _currentUser = currentUser;
            this.relVisitMedication = relVisitMedication;
        }


        public void PostePARequest()
        {
            var msg = new EPAInitiationMessage();
            msg.RequestSentDateTime = DateTime.UtcNow;

            _prescribeClientService = new PrescribeClientService();
            // The out argument replaces the message's error list, so the count check below reads
            // what the service returned.
            _prescribeClientService.SendePATransport(relVisitMedication, _currentUser.CurrentUserUid, out msg.ErrorMessageCollection);

            if (msg.ErrorMessageCollection.Count <= 0)
            {
                msg.MessageID = relVisitMedication.ePAMessageID;
            }
            else
            {
                // Any error flags the medication both ways, and the status text is "ePA Request
                // Error: " followed by the joined errors.
                relVisitMedication.ePAStatus = RelVisitMedicationBase.ePAStatuss.SentFailed;
                relVisitMedication.SetStatus(RelVisitMedication.Statuss.NotPrescribed,
                    "ePA Request Error: " + msg.ErrorMessageWithoutHTML);
            }
        }

        /// <summary>
        /// msg is always a new message whose error list comes from the service, ready to show
        /// through ErrorMessage.
        /// </summary>
        public bool Validate(out EPAInitiationMessage msg)
        {
            msg = new EPAInitiationMessage();
            msg.RequestSentDateTime = DateTime.UtcNow;

            _prescribeClientService = new PrescribeClientService();
            var result = _prescribeClientService.ValidateePATransport(relVisitMedication, _currentUser.CurrentUserUid, out msg.ErrorMessageCollection);
            return result;
        }


        public class EPAInitiationMessage
        {
            public string MessageID;
            public string PAReferenceID;
            public DateTime RequestSentDateTime;

            public string ErrorMessage
            {
                get
                {
                    // With no errors the result is an empty string rather than an empty page.
                    if (this.ErrorMessageCollection.Count == 0)
                    {
                        return string.Empty;
                    }

                    var sb = new StringBuilder();
                    // Builds a standalone page with a red heading followed by one div per error.
                    sb.AppendLine("<html> <meta http-equiv=\"X-UA-Compatible\" content=\"IE=9\" >");
                    sb.AppendLine("<body bgcolor=\"#ffffff\">");
                    sb.Append("<font style='font-size:20px; font-family:Arial; color:red'>");
                    sb.Append("<b>ePA initiation request will not be sent.");
                    sb.AppendLine("</b></font><p></p>");
                    sb.Append("<font style='font-size:14px; font-family:Arial; color:black'>");
                    foreach (var err in ErrorMessageCollection)
                    {
                        sb.Append($"<div>{err}</div>");
                    }
                    sb.AppendLine("</font>");
                    sb.AppendLine("</body>");
                    sb.AppendLine("</html>");
                    return sb.ToString();
                }
            }

            public string ErrorMessageWithoutHTML
            {
                get
                {
                    if (this.ErrorMessageCollection.Count == 0)
                    {
                        return string.Empty;
                    }

                    var sb = new StringBuilder();
                    foreach (var err in ErrorMessageCollection)
                    {
                        // Each error is followed by a space, so errors "A" and "B" give "A B "
                        // with a trailing space.
                        sb.Append(err + " ");
                    }
                    return sb.ToString();
                }
            }

            /// <summary>
            /// Starts empty; each service call in EpaInitiation overwrites it through its out
            /// parameter.
            /// </summary>
            public List<string> ErrorMessageCollection = new List<string>();
        }

    }
}
