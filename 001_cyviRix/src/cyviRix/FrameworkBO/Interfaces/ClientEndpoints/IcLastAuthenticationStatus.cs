namespace cyviRix.FrameworkBO.Interfaces.ClientEndpoints
{
    /// <summary>
    /// Whether the portal server's latest authentication check succeeded, returned over WCF.
    /// </summary>
    public class IcLastAuthenticationStatus
    {
    }
}
