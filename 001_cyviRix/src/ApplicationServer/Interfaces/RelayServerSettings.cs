namespace ApplicationServer.Interfaces
{
    /// <summary>The relay (service bus) a server's mobile API is reached through.</summary>
    public class RelayServerSettings
    {
        public bool ServiceBusHostEnabled { get; set; }
        public string RelayAuthIssuerName { get; set; }
        public string RelayAuthIssuerSecret { get; set; }
        public string RelayHostUrl { get; set; }
    }
}
