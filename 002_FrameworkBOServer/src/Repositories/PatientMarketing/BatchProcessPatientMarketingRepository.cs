/*
 * Parses the intermediate XML of a patient-marketing batch process into its typed object, adding
 * this one conversion to the general batch process repository. IntermediateXmlFromXml forwards to
 * ConvertXmlToIntermediateXml. For a null or empty string, that method returns a new empty object
 * instead of calling the serializer.
 */
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientMarketing;
using cyviRix.FrameworkBO.Repositories.BatchProcesses;

namespace FrameworkBO.Server.Repositories.PatientMarketing
{
    public class BatchProcessPatientMarketingRepository : BatchProcessRepository, IBatchProcessPatientMarketingRepository
    {
        public BatchProcessPatientMarketingRepository(IAppServerDbContext appServerDbContext) : base(appServerDbContext)
        {
        }

        public PatientMarketingBatchIntermediateXml IntermediateXmlFromXml(string xml)
        {
            return ConvertXmlToIntermediateXml(xml);
        }

        public PatientMarketingBatchIntermediateXml ConvertXmlToIntermediateXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return new PatientMarketingBatchIntermediateXml();

            return XElementObjectSerializer.FromXmlString<PatientMarketingBatchIntermediateXml>(xml);
        }
    }
}
