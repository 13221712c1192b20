/*
 * Declares turning a raw SendGrid webhook response string into an ISendGridWebHookResponse object.
 */
using cyviRix.FrameworkBO.Services.Email.Interfaces;
namespace cyviRix.FrameworkBO.Services.Email.SendGrid.Interfaces
{
    public interface ISendGridWebHookResponseProcessingService
    {
        ISendGridWebHookResponse Process(string sendGridWebHookResponse);
    }
}
