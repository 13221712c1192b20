/*
 * Checks PatientDocumentBatchContentLoader.GetPatientDocumentForExportSync on a
 * BatchProcessDetail. The made C-CDA is kept in IntermediateXml, and DetailXml holds a serialized
 * PatientDocumentBatchGeneratedDocument with the patient name, the creation time and the
 * clinical-document flag. The loader reads the detail by uid through its own DBContext. It returns
 * the content bytes, a file name, and the rule measure of the document type.
 */
using System;
using System.IO;
using System.Text;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientDocumentBatch;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.BatchProcessHandlers.PatientDocuments;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Documents
{
    [Collection("Start")]
    public class PatientDocumentExportTests
    {
        // A C-CDA made by the batch is exported as its XML, named after the patient and the time it was made.
        [Fact]
        public void MadeClinicalDocumentIsExportedAsItsXmlUnderThePatientsName()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                const string ccda = "<ClinicalDocument xmlns=\"urn:hl7-org:v3\"><title>Summary of care</title></ClinicalDocument>";
                BatchProcessDetail detail = new BatchProcessDetailFactory(context).CreateObject();
                // The document text goes in IntermediateXml; its description goes in DetailXml.
                detail.IntermediateXml = ccda;
                // ToXElement serializes the description so it can be stored as a string.
                detail.DetailXml = new PatientDocumentBatchGeneratedDocument
                {
                    CreationTime = new DateTime(2026, 3, 7, 9, 30, 15),
                    PatientUid = Guid.NewGuid(),
                    PatientName = "Lovelace, Ada",
                    IsClinicalDocument = true
                }.ToXElement().ToString();
                // The detail is saved before the loader reads it through a separate DBContext.
                context.SaveChanges();

                PatientDocumentBatchContent content = new PatientDocumentBatchContentLoader()
                    .GetPatientDocumentForExportSync(new DBContext("127.0.0.1", "cyviRix"), detail.BatchProcessDetailUid);

                // An ASCII-only document comes back byte for byte.
                Assert.Equal(ccda, Encoding.ASCII.GetString(content.Content));
                // Worked name: the patient name, then _CCDA_, then the creation time as year,
                // month and day, an underscore, hours, minutes and seconds, then .xml.
                Assert.Equal("Lovelace, Ada_CCDA_20260307_093015.xml", content.FullFileName);
                // RuleMeasureUid is the fixed uid of the C-CDA document type.
                Assert.Equal(SystemGuid.ListRuleMeasureCcdaCcdDocumentTypeUid, content.RuleMeasureUid);
            }
        }

        // A C-CDA with accented characters (the patient's name) is exported with them kept.
        [Fact]
        public void MadeClinicalDocumentIsExportedWithItsAccentedCharacters()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // The escapes put non-ASCII characters into the title; PatientUid is left unset
                // here.
                const string ccda = "<ClinicalDocument xmlns=\"urn:hl7-org:v3\"><title>Summary of care for Zo\u00EB M\u00FCller</title></ClinicalDocument>";
                BatchProcessDetail detail = new BatchProcessDetailFactory(context).CreateObject();
                detail.IntermediateXml = ccda;
                detail.DetailXml = new PatientDocumentBatchGeneratedDocument { CreationTime = new DateTime(2026, 3, 7, 9, 30, 15), PatientName = "M\u00FCller, Zo\u00EB", IsClinicalDocument = true }
                    .ToXElement().ToString();
                context.SaveChanges();

                PatientDocumentBatchContent content = new PatientDocumentBatchContentLoader()
                    .GetPatientDocumentForExportSync(new DBContext("127.0.0.1", "cyviRix"), detail.BatchProcessDetailUid);

                // Decoding as UTF-8 gives back the exact string, so the accented characters are
                // written as UTF-8 rather than replaced.
                Assert.Equal(ccda, Encoding.UTF8.GetString(content.Content));
            }
        }
    }
}
