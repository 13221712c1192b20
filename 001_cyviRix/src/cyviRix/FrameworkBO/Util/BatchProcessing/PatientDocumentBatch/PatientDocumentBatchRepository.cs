using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.PatientDocumentBatch
{
    /// <summary>
    /// Look-ups shared by the patient-document batch handlers: the batch detail, the generated document held in
    /// its DetailXml, and the file name a document is exported under.
    /// </summary>
    public static class PatientDocumentBatchRepository
    {
        public static BatchProcessDetail FindBatchProcessDetail(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            return batchProcessDetailUid == Guid.Empty ? null : new BatchProcessDetailFactory(objectContext).FindObject(batchProcessDetailUid);
        }

        /// <summary>Null for an empty detail xml.</summary>
        public static PatientDocumentBatchGeneratedDocument XmlToPatientDocumentBatchGeneratedDocument(string xml)
        {
            return string.IsNullOrEmpty(xml) ? null : xml.FromXmlString<PatientDocumentBatchGeneratedDocument>();
        }

        /// <summary>"&lt;name&gt;_&lt;kind&gt;_&lt;yyyyMMdd_HHmmss&gt;&lt;extension&gt;", with characters a file name can't hold left out of the name.</summary>
        public static string CreateFileName(string name, DateTime creationTime, string extension, string kind)
        {
            var invalid = Path.GetInvalidFileNameChars();
            string safeName = new string((name ?? string.Empty).Where(c => !invalid.Contains(c)).ToArray()).Trim();
            return string.Format("{0}_{1}_{2:yyyyMMdd_HHmmss}{3}", safeName, kind, creationTime, extension);
        }
    }
}
