/*
 * Holds the application server's mobile API settings: host, port and SSL, keys, gateway, JWT
 * audience, key and lifetime, relay flags, and a few overrides.
 */
namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// The application server's settings for the mobile Web API and its gateway.
    /// </summary>
    public class MobileApiSettings
    {
        public string ServerHostName { get; set; }
        public int Port { get; set; }
        public bool Ssl { get; set; }
        public string ApiKey { get; set; }
        public string GatewayUrl { get; set; }
        public string GatewayId { get; set; }
        public string GatewayApiKey { get; set; }
        public string DefaultDomain { get; set; }
        public string JwtAudience { get; set; }
        public string JwtPrivateKey { get; set; }
        /// <summary>
        /// Units come only from the names: days here and minutes for RenewalIntervalMinutes. Ints
        /// left unset are 0 and bools are false.
        /// </summary>
        public int JwtTimeoutDays { get; set; }
        public int RenewalIntervalMinutes { get; set; }
        public bool EnableAzureRelay { get; set; }
        public bool AzureRelayMonitorEnabled { get; set; }
        public string ServiceBusConnectivityMode { get; set; }
        public string PracticeState { get; set; }
        public string PrmWebOverrideUrl { get; set; }
        public bool EnableG3 { get; set; }
    }
}
