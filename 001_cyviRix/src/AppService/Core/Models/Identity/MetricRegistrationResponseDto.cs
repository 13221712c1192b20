namespace AppService.Core.Models.Identity
{
    /// <summary>
    /// The identity server's answer to a client registration: the client's id and secret.
    /// </summary>
    public class MetricRegistrationResponseDto
    {
        public string ClientID { get; set; }
        public string ClientSecret { get; set; }
    }
}
