/*
 * Declares a parameterless getter that returns CgmConnectApiSettings.
 */
using cyviRix.FrameworkBO.Services.Connect.Providers.CGM;
namespace cyviRix.FrameworkBO.Services.Connect.Interfaces
{
    public interface ICgmConnectSettingsService
    {
        CgmConnectApiSettings GetSettings();
    }
}
