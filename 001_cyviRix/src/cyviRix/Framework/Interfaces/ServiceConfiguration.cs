using System;
using System.Collections.Generic;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// How the mobile web API service runs and registers with the gateway: host, port and keys, the JWT settings,
    /// the relay, and the client it registers as.
    /// </summary>
    public class ServiceConfiguration
    {
        public RegisteredClientId RegisteredClient { get; set; }

        /// <summary>The clients registered on this service by client id (lower case), for tokens that name no database.</summary>
        public Dictionary<string, RegisteredClientId> ClientIds { get; set; } = new Dictionary<string, RegisteredClientId>(StringComparer.OrdinalIgnoreCase);

        public string ApiKey { get; set; }
        public string ServerHostName { get; set; }
        public string DefaultDomain { get; set; }
        public string GatewayId { get; set; }
        public string GatewayApiKey { get; set; }
        public string GatewayUrl { get; set; }
        public string JwtAudience { get; set; }
        public string JwtPrivateKey { get; set; }
        public int JwtTimeoutDays { get; set; }
        public int Port { get; set; }
        public bool Ssl { get; set; }
        public string ServiceDescription { get; set; }
        public string ServiceDisplayName { get; set; }
        public string ServiceName { get; set; }
        public int RenewalIntervalMinutes { get; set; }
        public bool AzureRelayEnabled { get; set; }
        public bool AzureRelayMonitorEnabled { get; set; }
        public string RelayAuthIssuerName { get; set; }
        public string RelayAuthIssuerSecret { get; set; }
        public string RelayHostUrl { get; set; }
        public string ServiceBusConnectivityMode { get; set; }
        public string PracticeState { get; set; }
        public string RegisterCom { get; set; }
        public string PrmWebOverrideUrl { get; set; }
        public bool EnableG3 { get; set; }

        /// <summary>The client (customer database and server) the service registers as.</summary>
        public class RegisteredClientId
        {
            public string ClientId { get; set; }
            public string CustomerName { get; set; }
            public string DatabaseName { get; set; }
            public string ServerName { get; set; }
            public bool ShouldRegisterWithGateway { get; set; }
        }
    }
}
