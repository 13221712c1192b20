using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.Interfaces.InteliChart
{
    /// <summary>
    /// Whether a user may send a portal message to a patient (implemented by
    /// IcCheckUserCanSendPatientMessage).
    /// </summary>
    public interface IIcCheckUserCanSendPatientMessage
    {
        IcPortalMessageSendAuthenticationResponse CanSendMessage(IcPortalMessageSendAuthenticationRequest request);
    }
}
