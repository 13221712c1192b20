using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.InteliChart.Models;
 
namespace cyviRix.FrameworkBO.Interfaces.ClientEndpoints
{
    /// <summary>
    /// Provides the primary implementation for any InteliChart message activities.
    /// </summary>
    [WcfDependencyInjection]
    public interface IIcPortalMessageClientEndpoint
    {
        /// <summary>
        /// Sends an encrypted message via SARA to the InteliChart cloud to be distributed to the specified patient
        /// or a request to link the patient's portal account with the chart system.
        /// </summary>
        /// <param name="request">
        /// Authentication Information:
        /// <list type="bullet">
        /// <item><description>UserUid</description></item>
        /// <item><description>PracticeName</description></item>
        /// <item><description>(Optional) MFA Code for portal patient implicit authentication.</description></item>
        /// </list>
        /// How to check if a patient has a portal account:
        /// <list type="bullet">
        /// <item><description>PatientUid</description></item>
        /// <item><description>PatientDateOfBirth</description></item>
        /// </list>
        /// Message:
        /// <list type="bullet">
        /// <item><description>Title</description></item>
        /// <item><description>IcMessageLog arguments:</description></item>
        /// <list type="bullet">
        /// <item><description>EncounterUid (if sending message through a visit)</description></item>
        /// <item><description>AttachmentPatientDocumentUid</description></item>
        /// </list>
        /// </list>
        /// Note: If EncounterUid is being passed in IcMessageLog then ClinicalInformationUid must be passed too.
        /// If it's being sent through patient context then both EncounterUid and ClinicalInformationUid should not be passed.
        /// Additionally, a MessageId should not be passed in the request since one is given in the response for the requesting system to do
        /// any internal tracking that it needs to after the request is sent. It can also be used by the requesting api to send in IcResendWrappingMessageLog
        /// if you are trying to resend the message.
        /// </param>
        /// <returns>
        /// A response message indicating if the send succeed/failed and whether the patient had an active account.
        /// </returns>
        IcSendMessageToPatientResponse SendMessageToPatient(IcSendMessageToPatientRequest request);
    }
}
