using System.Xml;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// The interface engine's HL7 parser, created by type name from the InterfaceEngine assembly.
    /// </summary>
    public interface Iparser
    {
        /// <summary>Parses the raw HL7 message of the given type into <see cref="msgXML"/>.</summary>
        void callParseMsg(string hl7Message, string msgType);

        /// <summary>The last parsed message as XML.</summary>
        XmlDocument msgXML { get; }
    }
}
