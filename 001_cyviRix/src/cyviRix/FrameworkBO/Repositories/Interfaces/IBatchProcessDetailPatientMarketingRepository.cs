using System;
using cyviRix.Framework;
using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientMarketing;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    /// <summary>
    /// Batch detail access for patient marketing, stored as XML.
    /// </summary>
    public interface IBatchProcessDetailPatientMarketingRepository : IBatchProcessDetailRepository
    {
        /// <summary>
        /// DetailXmlFromXml and ConvertXmlToDetailXml both turn the BatchDetailsXml text into the
        /// typed model.
        /// </summary>
        PatientMarketingBatchDetailXml DetailXmlFromXml(string xml);

        /// <summary>
        /// Serializes the detail model back to XML and stores it on the detail row.
        /// </summary>
        void SaveDetailXml(Guid batchProcessDetailUid, PatientMarketingBatchDetailXml detailXml);
        
        /// <summary>
        /// Converts xml (deserializes) to PatientMarketingBatchDetailXml.
        /// </summary>
        /// <param name="xml">Expects the contents of the StatementBatchDetail.BatchDetailsXml field as XML.</param>
        PatientMarketingBatchDetailXml ConvertXmlToDetailXml(string xml);
    }
}
