/*
 * Input to send configuration: recipient, visit, sending provider, subject, message, disclosure
 * details, referral, fax cover sheet and secure-message addresses. The DPN action fills most of
 * these from parsed XML, but not DisclosedBy, DisclosedByUid, SecureMessage or the preferences.
 */
using System;

using static AppService.Core.Models.Users.CurrentUser;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Services.SendDocuments.Models
{
    public class SendDocumentSetupData
    {
        public SendDocumentSetupData()
        {
            // Preferences start at None and SecureMessage as an empty object, so reading its
            // addresses never hits a null object.
            SendDocumentSendTypePreferences = SendDocumentSentTypePreferences.None;
            SecureMessage = new SecureMessageArguments(); 
        }

        public Guid RecipientUid { get; set; }

        public RecordDisclosureAuditBase.RecipientTypes RecipientType { get; set; }

        public Guid VisitUid { get; set; }

        public Guid SendingProviderUid { get; set; }

        public string Subject { get; set; }

        public string Message { get; set; }
        
        public Guid DisclosedByUid { get; set; }

        public string DisclosedBy { get; set; }
        
        public Guid DisclosureReasonUid { get; set; }

        /// <summary>
        /// PatientReferralUid is used to identify what fax/direct message confirmation should be tied to.
        /// </summary>
        public Guid PatientReferralUid { get; set; }

        public Guid FaxCoverSheetUid { get; set; }

        public SecureMessageArguments SecureMessage { get; set; }

        public SendDocumentSentTypePreferences SendDocumentSendTypePreferences { get; set; }
    }
}
