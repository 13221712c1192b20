namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// The interface engine's XML structure definitions, one per HL7 message type it parses.
    /// </summary>
    public interface IHL7MessageStructures
    {
        string ADTXmlStructure { get; }
        string DFTXmlStructure { get; }
        string MDMXmlStructure { get; }
        string MFNXmlStructure { get; }
        string ORUXmlStructure { get; }
        string SIUXmlStructure { get; }
    }
}
