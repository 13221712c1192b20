using cyviRix.Framework.Xml;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth
{
    /// <summary>Reads the XML a behavioral health batch keeps on its batch process and details.</summary>
    public class BehavioralHealthBatchProcessRepository
    {
        /// <summary>The intermediate data of the batch; a new one when the batch has none yet.</summary>
        public BehavioralHealthBatchIntermediateXml XmlBehavioralHealthBatchIntermediateXml(string xml)
        {
            return string.IsNullOrEmpty(xml) ? new BehavioralHealthBatchIntermediateXml() : XElementObjectSerializer.FromXmlString<BehavioralHealthBatchIntermediateXml>(xml);
        }

        /// <summary>The detail document of one patient; a new one when the detail has none yet.</summary>
        public BehavioralHealthBatchDetailXml XmlToBehavioralHealthBatchDetailDocument(string xml)
        {
            return string.IsNullOrEmpty(xml) ? new BehavioralHealthBatchDetailXml() : XElementObjectSerializer.FromXmlString<BehavioralHealthBatchDetailXml>(xml);
        }
    }
}
