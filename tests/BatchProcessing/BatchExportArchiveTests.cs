/*
 * Tests that a behavioral-health batch makes one detail for each active patient named in its
 * parameters, that the detail names its patient, and that the EHI export loader returns a stored
 * extract for saving to a file. Each test starts a server host, builds rows through factories on
 * one ObjectContext and saves them. It then calls the batch service or loader and reads the
 * results back through a fresh ObjectContext, so the assertions check stored rows rather than
 * objects already held in memory. The two batch tests set PRMServerContext.Current first, because
 * the service calls take it as their first argument.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.FrameworkBO.BatchProcessHandlers.EHIExtract;
using cyviRix.FrameworkBO.Util.BatchProcessing.EHIExtract;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.BatchProcessing
{
    /// <summary>
    /// The behavioral-health batch (details for the patients it names, each naming its patient) and the EHI export's
    /// save-to-file step.
    /// </summary>
    [Collection("Start")]
    public class BatchExportArchiveTests
    {
        /// <summary>
        /// The type row stores this assembly-qualified name as ProcessAQN, and the batch service
        /// uses that text to find the handler it runs.
        /// </summary>
        const string BehavioralHealthHandler = "cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.BehavioralHealthBatchProcessHandler, FrameworkBO";

        /// <summary>
        /// Creates an unsaved person and patient in the given context; the caller's SaveChanges
        /// stores them. The inactive flag decides whether the behavioral-health summary picks the
        /// patient.
        /// </summary>
        static Patient NewPatient(ObjectContext context, string fullName, bool inactive)
        {
            var person = new PersonFactory(context).CreateObject();
            person.FullName = fullName;
            var patient = new PatientFactory(context).CreateObject();
            patient.Person = person;
            patient.Inactive = inactive;
            return patient;
        }

        /// <summary>
        /// One SaveChanges stores the type, batch and view rows together with any patients created
        /// earlier in the same context. The findPatients control lists each patient's PersonUid,
        /// not its patient uid, joined by semicolons; two patients give "uidA;uidB" in the Guid
        /// attribute.
        /// </summary>
        static BatchProcess NewBehavioralHealthBatch(ObjectContext context, string name, params Patient[] patients)
        {
            var type = new ListBatchProcessTypeFactory(context).CreateObject();
            type.Name = "Behavioral health";
            type.ProcessAQN = BehavioralHealthHandler;
            var batch = new BatchProcessFactory(context).CreateObject();
            batch.BatchProcessTypeUid = type.ListBatchProcessTypeUid;
            batch.Name = name;
            batch.Parameters = "<Parameters><Control Name='findPatients' Guid='" + string.Join(";", patients.Select(p => p.PersonUid)) + "' /></Parameters>";
            // the batch list view as SQL Server shows it
            var view = new ViewBatchProcessFactory(context).CreateObject(batch.BatchProcessUid);
            view.BatchProcessUid = batch.BatchProcessUid;
            view.Name = name;
            context.SaveChanges();
            return batch;
        }

        [Fact]
        public void BehavioralHealthBatchMakesADetailPerNamedActivePatientAndEachNamesItsPatient()
        {
            // Disposing the host at the end of the using block stops it before the next test;
            // TextWriter.Null discards the host's output.
            using (ServerHost.Start(TextWriter.Null))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = new ObjectContext();
                Patient ada = NewPatient(context, "Lovelace, Ada", false);
                Patient charles = NewPatient(context, "Babbage, Charles", true);
                BatchProcess batch = NewBehavioralHealthBatch(context, "PHQ-9 follow-up", ada, charles);
                var factory = new BatchProcessServiceFactory();

                // The summary step reads the parameters, drops the inactive patient and writes the
                // details and the summary XML.
                factory.GenerateSummary(PRMServerContext.Current, batch.BatchProcessUid, Guid.NewGuid());

                var after = new ObjectContext();
                // Single() throws if no detail was made or if the inactive patient also got one,
                // so this line checks both the filter and the count; the detail's Uid holds the
                // PersonUid.
                BatchProcessDetail detail = new BatchProcessDetailFactory(after).Find("BatchProcessUid = {0}", batch.BatchProcessUid).Single();
                Assert.Equal(ada.PersonUid, detail.Uid);
                BatchProcess generated = new BatchProcessFactory(after).FindObject(batch.BatchProcessUid);
                Assert.Equal(BatchProcess.Statuss.Generated, generated.Status);
                Assert.Contains("PHQ-9 follow-up", generated.SummaryXml);

                // Runs after the summary, on the detail that the summary wrote, and fills that
                // detail's DetailXml.
                factory.GenerateDetail(PRMServerContext.Current, batch.BatchProcessUid);
                string detailXml = new BatchProcessDetailFactory(new ObjectContext()).FindObject(detail.BatchProcessDetailUid).DetailXml;
                Assert.Contains("Lovelace, Ada", detailXml);
                Assert.Contains(ada.PersonUid.ToString(), detailXml);
            }
        }

        [Fact]
        public void BehavioralHealthBatchWithNoActivePatientFailsAndKeepsTheError()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = new ObjectContext();
                // The only patient named is inactive, so the summary finds no one to process.
                BatchProcess batch = NewBehavioralHealthBatch(context, "Nobody", NewPatient(context, "Babbage, Charles", true));

                Assert.Throws<BatchProcessException>(() => new BatchProcessServiceFactory().GenerateSummary(PRMServerContext.Current, batch.BatchProcessUid, Guid.NewGuid()));
                // The run threw, yet the error text was still stored on the batch row, as a fresh
                // context shows.
                Assert.Contains("No Patients found", new BatchProcessFactory(new ObjectContext()).FindObject(batch.BatchProcessUid).Error);
            }
        }

        [Fact]
        public void EHIExportIsLoadedForSavingToFileUnderThePatientsNameAndMarkedSaved()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                // No PRMServerContext is set, because the loader is called with this context
                // directly.
                var context = new ObjectContext();
                var zip = new AttachmentFactory(context).CreateObject();
                zip.FileExtension = ".zip";
                // These bytes are not interpreted; they are compared as-is with the returned
                // content.
                zip.AttachmentData = new byte[] { 0x50, 0x4b, 3, 4 };
                // The creation time becomes part of the file name that is checked below.
                var created = new DateTime(2026, 3, 7, 9, 30, 15);
                var detail = new BatchProcessDetailFactory(context).CreateObject();
                // The detail refers to the attachment by uid and starts as Incomplete, so the
                // status change below must come from the loader.
                detail.DetailXml = XElementObjectSerializer.ToXElement(new EHIExtractBatchGeneratedDocument
                {
                    CreationTime = created,
                    PatientUid = Guid.NewGuid(),
                    PatientName = "Lovelace, Ada",
                    FilePath = @"C:\Exports",
                    AttachmentUid = zip.AttachmentUid,
                    DocumentStatus = DocumentStatuss.Incomplete.ToString()
                }).ToString();
                context.SaveChanges();

                // The loader reads the detail from the given context, deserializes the document
                // and loads the referenced attachment's data.
                EHIExtractBatchContent content = new EHIExtractBatchContentLoader().GetEHIExtractForExport(context, detail.BatchProcessDetailUid);

                Assert.Equal(zip.AttachmentData, content.Content);
                Assert.Equal(@"C:\Exports", content.FilePath);
                // The expected name joins PatientName, "_EHIExtract_", the creation time written
                // as yyyyMMdd_HHmmss and the attachment's FileExtension.
                Assert.Equal("Lovelace, Ada_EHIExtract_20260307_093015.zip", content.FullFileName);
                // This reads the same in-memory detail object without reloading it, so it shows
                // that the loader updated the detail in this context; it does not show that the
                // change was saved.
                Assert.Equal(DocumentStatuss.SavedToFile.ToString(), detail.DetailXml.FromXmlString<EHIExtractBatchGeneratedDocument>().DocumentStatus);
            }
        }
    }
}
