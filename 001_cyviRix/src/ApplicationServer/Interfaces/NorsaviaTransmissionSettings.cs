using cyviRix.Prm.BusinessObject;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// The settings a Norsavia transmitter sends with: the transmission configuration (mailbox, credentials, URL)
    /// it was made from.
    /// </summary>
    public class NorsaviaTransmissionSettings
    {
        public NorsaviaTransmissionSettings(TransmissionConfiguration transmissionConfiguration)
        {
            TransmissionConfiguration = transmissionConfiguration;
        }

        public TransmissionConfiguration TransmissionConfiguration { get; }
    }
}
