using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.Interfaces.InteliChart
{
    /// <summary>
    /// Asks the portal whether a person has an account at the practice (implemented by
    /// IcCheckPersonPracticeAccountService).
    /// </summary>
    public interface IIcCheckPersonPracticeAccountService
    {
        IcAuthenticationResult CheckPersonPracticeAccount(IcAuthenticationPatientRequest request);
    }
}
