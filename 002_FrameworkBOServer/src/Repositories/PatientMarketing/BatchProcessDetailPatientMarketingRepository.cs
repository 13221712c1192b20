/*
 * Converts patient-marketing batch detail records between their stored XML string and the typed
 * detail object. It reads through XElementObjectSerializer and writes back through the base
 * class's SaveDetailXmlAsXml. A null or empty string yields a new default detail object rather
 * than null, so callers can use the result directly.
 */
using System;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientMarketing;
using cyviRix.FrameworkBO.Repositories.BatchProcesses;

namespace FrameworkBO.Server.Repositories.PatientMarketing
{
    public class BatchProcessDetailPatientMarketingRepository : BatchProcessDetailRepository, IBatchProcessDetailPatientMarketingRepository
    {
        public BatchProcessDetailPatientMarketingRepository(IAppServerDbContext appServerDbContext) : base(appServerDbContext)
        {
        }

        /// <summary>
        /// Thin public entry point; all parsing rules live in ConvertXmlToDetailXml.
        /// </summary>
        public PatientMarketingBatchDetailXml DetailXmlFromXml(string xml)
        {
            return ConvertXmlToDetailXml(xml);
        }

        /// <summary>
        /// A null detail writes nothing, leaving any stored XML for that detail uid unchanged.
        /// </summary>
        public void SaveDetailXml(Guid batchProcessDetailUid, PatientMarketingBatchDetailXml detailXml)
        {
            if (detailXml is null)
                return;
            
            // Namespaces are stripped before storing, which keeps the saved string in the plain
            // form that ConvertXmlToDetailXml reads back.
            string detailXmlString = detailXml.ToXElementWithoutNamespaces().ToString();

            SaveDetailXmlAsXml(batchProcessDetailUid, detailXmlString);
        }

        public PatientMarketingBatchDetailXml ConvertXmlToDetailXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return new PatientMarketingBatchDetailXml();

            return XElementObjectSerializer.FromXmlString<PatientMarketingBatchDetailXml>(xml);
        }
    }
}
