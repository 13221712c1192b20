namespace AppService.Core.Models.Identity
{
    /// <summary>
    /// The identity server's answer to an API resource registration.
    /// </summary>
    public class ResourceRegistrationResultDto
    {
        public string ApiResourceName { get; set; }
        public string ApiResourceSecret { get; set; }
        public string ApiResourceUrl { get; set; }
    }
}
