using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Messages
{
    /// <summary>
    /// Maps patient-portal message subtypes to a default urgency; any subtype not listed here also
    /// gets Routine, so callers always receive a usable urgency id.
    /// </summary>
    public class MessageUrgencyService : IMessageUrgencyService
    {
        /// <summary>
        ///     This dictionary represents PREMIUM-1030: User Story 8:
        ///     Specific message categories and their urgency levels:
        ///     * Appointment messages - the default urgency level is Routine
        ///     * New Patient Registration - the default urgency level is Routine
        ///     * Demographics - the default urgency level is Routine
        ///     * Document request ( if there is document associated) - the default urgency level is Routine
        ///     * Family history messages - the default urgency level is Routine
        ///     * General Question messages - the default urgency level is Routine
        ///     * Medical History messages - the default urgency level is Routine
        ///     * Message with attachment - the default urgency level is Routine
        ///     * Referral - the default urgency level is Routine
        ///     * Prescription request - the default urgency level is Routine
        ///     * Social History messages - the default urgency level is Routine
        /// </summary>
        private static readonly Dictionary<Guid, Guid> MessageSubtypeUrgencyMap =
            new Dictionary<Guid, Guid>
            {
                { SystemGuid.PremiumPortalAppointmentCancelRequestSubType, SystemGuid.MessageUrgency_Routine },
                { SystemGuid.PremiumPortalAppointmentMessageSubType, SystemGuid.MessageUrgency_Routine },
                { SystemGuid.PremiumPortalAppointmentRescheduleRequestSubType, SystemGuid.MessageUrgency_Routine },
                { SystemGuid.PremiumPortalDemographicsSubType, SystemGuid.MessageUrgency_Routine },
                { SystemGuid.PremiumPortalDocumentRequestsMessageSubType, SystemGuid.MessageUrgency_Routine },
                { SystemGuid.PremiumPortalFamilyHistorySubType, SystemGuid.MessageUrgency_Routine },
                { SystemGuid.PremiumPortalGeneralQuestionMessageSubType, SystemGuid.MessageUrgency_Routine },
                { SystemGuid.PremiumPortalGenericAppointmentMessageSubType, SystemGuid.MessageUrgency_Routine },
                { SystemGuid.PremiumPortalMedicalHistorySubType, SystemGuid.MessageUrgency_Routine },
                { SystemGuid.PremiumPortalMessageWithAttachmentMessageSubType, SystemGuid.MessageUrgency_Routine },
                { SystemGuid.PremiumPortalPatientSelfRegistrationSubType, SystemGuid.MessageUrgency_Routine },
                { SystemGuid.PremiumPortalReferralMessageSubType, SystemGuid.MessageUrgency_Routine },
                { SystemGuid.PremiumPortalRxRefillRequestMessageSubType, SystemGuid.MessageUrgency_Routine },
                { SystemGuid.PremiumPortalSocialHistorySubType, SystemGuid.MessageUrgency_Routine }
            };

        /// <summary>
        /// The object context is not used; the answer depends only on the static map, so this is a
        /// pure lookup that never touches the database.
        /// </summary>
        public Guid GetMessageUrgencyByMessageSubtype(ObjectContext objectContext, Guid messageSubtypeId)
        {
            // An unknown or empty subtype id falls back to Routine instead of failing, so adding a
            // subtype elsewhere never breaks message creation here.
            return MessageSubtypeUrgencyMap.TryGetValue(messageSubtypeId, out Guid urgencyId) == false
                ? SystemGuid.MessageUrgency_Routine
                : urgencyId;
        }
    }
}
