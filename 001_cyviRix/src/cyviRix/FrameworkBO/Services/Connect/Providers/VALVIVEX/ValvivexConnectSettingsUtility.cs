using cyviRix.FrameworkBO.Services.Connect.Providers.CGM;

namespace cyviRix.FrameworkBO.Services.Connect.Providers.VALVIVEX
{
    /// <summary>
    /// The reminder partner's settings utility under its later product name.
    /// </summary>
    public class ValvivexConnectSettingsUtility : CgmConnectSettingsUtility
    {
    }
}
