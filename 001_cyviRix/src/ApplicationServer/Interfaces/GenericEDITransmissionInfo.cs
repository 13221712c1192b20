namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// What an EDI transmitter is created for.
    /// </summary>
    public class GenericEDITransmissionInfo
    {
        /// <summary>The kind of message a transmitter carries: HL7 messages or 837 claims.</summary>
        public enum TransmissionType
        {
            _837,
            HL7
        }
    }
}
