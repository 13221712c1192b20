namespace AppService.Core.Models.IMO.Error.Results
{
    public class ResourceProvider
    {
        public object EchoResource { get; set; }
        public object SessionsResource { get; set; }
        public object StandaloneSessionsResource { get; set; }
    }
}
