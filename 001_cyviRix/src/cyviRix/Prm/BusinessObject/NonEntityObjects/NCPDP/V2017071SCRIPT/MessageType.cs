using System.Xml;
using System.Xml.Serialization;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.V2017071SCRIPT
{
    /// <summary>
    /// An NCPDP SCRIPT 2017071 message as XML (the product reads it without the SCRIPT namespace): its header, and
    /// its body's transaction element as it came.
    /// </summary>
    [XmlRoot("Message")]
    public class MessageType
    {
        public HeaderType Header { get; set; }
        public BodyType Body { get; set; }
    }

    public class HeaderType
    {
        public string MessageID { get; set; }
        public string RelatesToMessageID { get; set; }
        public string SentTime { get; set; }
        public string PrescriberOrderNumber { get; set; }
        public string RxReferenceNumber { get; set; }
    }

    public class BodyType
    {
        /// <summary>The transaction (NewRx, RxHistoryResponse, ...).</summary>
        [XmlAnyElement]
        public XmlElement[] Any { get; set; }
    }
}
