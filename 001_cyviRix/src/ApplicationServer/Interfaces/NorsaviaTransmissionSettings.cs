using cyviRix.Prm.BusinessObject;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// The settings a Norsavia transmitter sends with: the transmission configuration (mailbox, credentials, URL,
    /// connections) it was made from.
    /// </summary>
    public class NorsaviaTransmissionSettings
    {
        public NorsaviaTransmissionSettings(TransmissionConfiguration transmissionConfiguration)
        {
            TransmissionConfiguration = transmissionConfiguration;
        }

        public TransmissionConfiguration TransmissionConfiguration { get; }

        /// <summary>Whether the configuration names its own inbound connection and the transmitter that serves it.</summary>
        public bool HasOverrideInboundConnection => !string.IsNullOrEmpty(TransmissionConfiguration.NorsaviaInboundConnectionID) && !string.IsNullOrEmpty(TransmissionConfiguration.NorsaviaSenderAQN);

        /// <summary>The assembly-qualified name of the configuration's transmitter.</summary>
        public string TransmissionAQN => TransmissionConfiguration.NorsaviaSenderAQN;
    }
}
