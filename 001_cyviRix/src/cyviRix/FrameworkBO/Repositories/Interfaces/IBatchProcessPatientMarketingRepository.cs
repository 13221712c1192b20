using cyviRix.FrameworkBO.Util.BatchProcessing.PatientMarketing;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    /// <summary>
    /// Batch process access for patient marketing.
    /// </summary>
    public interface IBatchProcessPatientMarketingRepository : IBatchProcessRepository
    {
        /// <summary>
        /// Gets the BatchIntermediateXml from the batch process xml.
        /// </summary>
        /// <param name="xml">Expects the contents of the BatchProcess.BatchProcessXml field as XML.</param>
        PatientMarketingBatchIntermediateXml IntermediateXmlFromXml(string xml);

        /// <summary>
        /// Converts xml (deserializes) to PatientMarketingBatchIntermediateXml.
        /// </summary>
        /// <param name="xml">Expects the contents of the BatchProcess.BatchProcessXml field as XML.</param>
        PatientMarketingBatchIntermediateXml ConvertXmlToIntermediateXml(string xml);
    }
}
