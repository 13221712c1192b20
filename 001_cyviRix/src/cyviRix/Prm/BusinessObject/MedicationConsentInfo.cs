using System.Xml;
using System.Xml.Serialization;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The consent discussed for a medication (MedicationSIG.MedicationConsentInfo).</summary>
    public class MedicationConsentInfo : MessageDataXml
    {
        public string HowDiscussed { get; set; }
        public string Symptom { get; set; }

        /// <summary>The consent as an XML document.</summary>
        [XmlIgnore]
        public XmlDocument Document
        {
            get
            {
                var document = new XmlDocument();
                document.LoadXml(ToXml());
                return document;
            }
        }
    }
}
