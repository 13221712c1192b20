/*
 * Processes a SendGrid webhook packet, or a single response string with a note and the modifying
 * user, returning the parsed result.
 */
namespace cyviRix.FrameworkBO.Services.Email.SendGrid.Interfaces
{
    public interface ISendGridEmailResponseProcessingService
    {
        void ProcessResponsePacket(string sendGridWebHookResponsePacket);

        ISendGridWebHookResponse ProcessSingleResponse(
            string sendGridWebHookResponseString,
            string note, 
            System.Guid modifiedByUid);
    }
}
