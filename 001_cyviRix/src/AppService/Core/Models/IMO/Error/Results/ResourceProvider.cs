namespace AppService.Core.Models.IMO.Error.Results
{
    /// <summary>The terminology service's resources, relative to its base address.</summary>
    public class ResourceProvider
    {
        public const string EchoResource = "api/echo";
        public const string SessionsResource = "api/sessions";
        public const string StandaloneSessionsResource = "api/standalone/sessions";
    }
}
