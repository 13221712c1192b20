namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.Terminology
{
    /// <summary>The terminology service's answer to an echo: its name and version.</summary>
    public class EchoResponse
    {
        public string ApplicationName { get; set; }
        public string ApplicationVersion { get; set; }
    }
}
