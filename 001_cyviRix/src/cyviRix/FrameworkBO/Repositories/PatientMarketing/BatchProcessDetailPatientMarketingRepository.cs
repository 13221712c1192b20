/*
 * Converts patient-marketing batch detail data between XML text and PatientMarketingBatchDetailXml
 * objects, and saves the serialized form through the inherited SaveDetailXmlAsXml. The instance
 * method, the static converter and the explicit interface member share one parsing path, so any
 * change to deserialization belongs in ConvertXmlToDetailXml.
 */
using System;
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Repositories.BatchProcesses;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientMarketing;

namespace cyviRix.FrameworkBO.Repositories.PatientMarketing
{
    public class BatchProcessDetailPatientMarketingRepository : BatchProcessDetailRepository,
                                                                IBatchProcessDetailPatientMarketingRepository
    {
        public BatchProcessDetailPatientMarketingRepository(IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {
        }

        public PatientMarketingBatchDetailXml DetailXmlFromXml(string xml)
        {
            return ConvertXmlToDetailXml(xml);
        }

        public void SaveDetailXml(Guid batchProcessDetailUid, PatientMarketingBatchDetailXml detailXml)
        {
            // A null object is skipped, so no save is attempted.
            if (detailXml == null)
                return;

            // Namespaces are stripped from the element before its text is stored.
            string xml = detailXml.ToXElementWithoutNamespaces().ToString();
            SaveDetailXmlAsXml(batchProcessDetailUid, xml);
        }

        public static PatientMarketingBatchDetailXml ConvertXmlToDetailXml(string xml)
        {
            // Null or empty text yields a new empty object, so missing detail XML reads as an
            // empty object and is not parsed.
            if (string.IsNullOrEmpty(xml))
                return new PatientMarketingBatchDetailXml();

            var obj = xml.FromXmlString<PatientMarketingBatchDetailXml>();
            return obj;
        }

        PatientMarketingBatchDetailXml IBatchProcessDetailPatientMarketingRepository.ConvertXmlToDetailXml(string xml)
        {
            return ConvertXmlToDetailXml(xml);
        }
    }
}
