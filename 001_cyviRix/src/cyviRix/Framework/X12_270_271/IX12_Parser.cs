/*
 * Declares the X12 parser contract. A message string is parsed into XML, then read back as a
 * document or by XPath queries. Header values such as message type, request type, source uid and
 * reference id can also be read.
 */
using System.Xml;

namespace cyviRix.Framework.X12_270_271
{
    #region IX12_Parser

    /// <summary>
    /// Defines an interface for working with X12 files.
    /// </summary>
    public interface IX12_Parser
    {
        #region Protocols
        #region Methods

        #region Parser Actions
        void parseMessageToXml( string sX12Message );
        XmlDocument getMessageAsXML();
        /// <summary>
        /// Unlike the parameterless overload, this one delivers the document through an out
        /// parameter and takes a flag.
        /// </summary>
        void getMessageAsXML( bool removedSEG, out XmlDocument messageDocument );
        XmlDocument ExtractOriginalSegmentXML();
        #endregion

        XmlElement getElement( string sXPath );

        XmlNodeList getElements( string sXPath );

        int getElementCount( string sXPath );

        string getMessageType();

        string getRequestType();

        string getSourceUID();

        bool getAcknowledgmentRequested();

        string getReferenceID();

        void MapMultipleService();
        #endregion          // Methods
        #endregion          // Protocols

    }
    #endregion              // IX12_Parser
}
