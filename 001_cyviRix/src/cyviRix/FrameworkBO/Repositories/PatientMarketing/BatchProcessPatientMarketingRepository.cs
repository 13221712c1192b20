/*
 * Turns the stored intermediate XML of a patient-marketing batch process into a
 * PatientMarketingBatchIntermediateXml object. The instance method, the public static converter
 * and the explicit interface member all route to ConvertXmlToIntermediateXml, so the parsing rule
 * lives in one place.
 */
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Repositories.BatchProcesses;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientMarketing;

namespace cyviRix.FrameworkBO.Repositories.PatientMarketing
{
    public class BatchProcessPatientMarketingRepository : BatchProcessRepository, IBatchProcessPatientMarketingRepository
    {
        public BatchProcessPatientMarketingRepository(IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {
        }

        public PatientMarketingBatchIntermediateXml IntermediateXmlFromXml(string xml)
        {
            return ConvertXmlToIntermediateXml(xml);
        }

        public static PatientMarketingBatchIntermediateXml ConvertXmlToIntermediateXml(string xml)
        {
            // Null or empty text gives a new empty object without a parse attempt, so a batch with
            // no intermediate XML still yields an object.
            if (string.IsNullOrEmpty(xml))
                return new PatientMarketingBatchIntermediateXml();

            var obj = xml.FromXmlString<PatientMarketingBatchIntermediateXml>();
            return obj;
        }

        PatientMarketingBatchIntermediateXml IBatchProcessPatientMarketingRepository.ConvertXmlToIntermediateXml(string xml)
        {
            return ConvertXmlToIntermediateXml(xml);
        }
    }
}
