/*
 * Declares fetching a patient portal message by id so it can be sent, and updating it from the
 * send response. unCompleteMessage is optional and defaults to false.
 */
using cyviRix.FrameworkBO.InteliChart.Models;
using System;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface IIcPatientPortalMessageLookup
    {
        IcPatientPortalMessageDto GetPatientPortalMessageToSend(Guid messageId);

        void UpdatePatientPortalMessage(IcSendMessageToPatientResponse response, bool unCompleteMessage = false);
    }
}
