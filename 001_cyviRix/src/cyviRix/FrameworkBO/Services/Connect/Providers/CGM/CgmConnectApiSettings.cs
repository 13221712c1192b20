namespace cyviRix.FrameworkBO.Services.Connect.Providers.CGM
{
    /// <summary>
    /// Where the appointment-reminder partner's API is and the customer interface id and key it is called with.
    /// </summary>
    public class CgmConnectApiSettings
    {
        public string ApiRootUrl { get; set; }
        public string CustomerInterfaceId { get; set; }
        public string CustomerInterfaceIdSecurityKey { get; set; }
    }
}
