using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.Interfaces.InteliChart
{
    /// <summary>
    /// Asks the portal whether a user's account may act (implemented by IcCheckUserAccountService).
    /// </summary>
    public interface IIcCheckUserAccountService
    {
        IcAuthenticationResult CheckUserAccount(IcAuthenticationUserRequest request);
    }
}
