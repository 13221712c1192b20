using System;
using System.Text;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientDocumentBatch;
using PatientDocumentBatch = cyviRix.FrameworkBO.Util.BatchProcessing.PatientDocumentBatch;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.EHIExtract
{
    /// <summary>
    /// Look-ups of the EHI extract batch: the batch detail, the export document held in its DetailXml and its status,
    /// the USCDI document held in its IntermediateXml, and the file name an export is saved under.
    /// </summary>
    public class EHIExtractBatchRepository
    {
        public static BatchProcessDetail FindBatchProcessDetail(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            return PatientDocumentBatchRepository.FindBatchProcessDetail(objectContext, batchProcessDetailUid);
        }

        /// <summary>"&lt;name&gt;_&lt;kind&gt;_&lt;yyyyMMdd_HHmmss&gt;&lt;extension&gt;", as the patient documents are named.</summary>
        public static string CreateFileName(string name, DateTime creationTime, string extension, string kind)
        {
            return PatientDocumentBatchRepository.CreateFileName(name, creationTime, extension, kind);
        }

        /// <summary>Writes the status into the detail's export document; null when the detail or its document is missing.</summary>
        public EHIExtractBatchGeneratedDocument SetDocumentStatus(ObjectContext objectContext, Guid batchProcessDetailUid, PatientDocumentBatch.DocumentStatuss status)
        {
            BatchProcessDetail detail = FindBatchProcessDetail(objectContext, batchProcessDetailUid);
            if (detail == null || string.IsNullOrEmpty(detail.DetailXml))
            {
                return null;
            }
            var document = detail.DetailXml.FromXmlString<EHIExtractBatchGeneratedDocument>();
            document.DocumentStatus = status.ToString();
            detail.DetailXml = XElementObjectSerializer.ToXElement(document).ToString();
            return document;
        }

        /// <summary>The bytes of the USCDI document the detail holds in its IntermediateXml; null when it holds none.</summary>
        public byte[] GetDocumentAsBase64(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            BatchProcessDetail detail = FindBatchProcessDetail(objectContext, batchProcessDetailUid);
            return string.IsNullOrEmpty(detail?.IntermediateXml) ? null : Encoding.UTF8.GetBytes(detail.IntermediateXml);
        }
    }
}
