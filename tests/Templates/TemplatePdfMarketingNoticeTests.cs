/*
 * Drives a patient-marketing notice through the whole path. It saves a person, a
 * person-notification RTF template, a batch whose intermediate XML names that template, and a
 * batch detail pointing at the person. It then asks the composition root's document service for
 * that detail's notice as a PDF. The composition root is initialized only after the saves, with
 * the host's database connection. The PDF bytes are loaded back into a text control so their text
 * can be checked for the template's sentence.
 */
using System;
using System.IO;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientMarketing;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;
using FrameworkBO.FormattingTemplates;
using FrameworkBO.Host;
using Neo.Core;
using TXTextControl;
using Xunit;

namespace FrameworkBO.Tests.Templates
{
    [Collection("Start")]
    public class TemplatePdfMarketingNoticeTests
    {
        // A patient-marketing detail's notice is viewed as a PDF: the batch's person-notification template is filled
        // for the detail's patient (TemplateInterpreter.InterpretToPDFThrows) and saved as PDF.
        [Fact]
        public void APatientMarketingNoticeIsViewedAsThePdfOfItsTemplate()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                var context = new ObjectContext();
                Person person = new PersonFactory(context).CreateObject();
                person.FullName = "Lovelace, Ada";
                ListFormattingTemplate template = new ListFormattingTemplateFactory(context).CreateObject();
                template.Name = "Flu shot reminder";
                template.Template = @"{\rtf1\ansi Your flu shot is due this month.\par }";
                template.IsPersonNotification = true;
                template.IsPersonNotificationConfigured = true;
                BatchProcess batch = new BatchProcessFactory(context).CreateObject();
                // The batch refers to the template only through this serialized XML, by the
                // template's Uid inside the send parameters.
                batch.IntermediateXml = new PatientMarketingBatchIntermediateXml
                {
                    SendParameters = new PatientMarketingSendParameters { FormattingTemplateId = new FormattingTemplateId { Uid = template.FormattingTemplateUid } }
                }.ToXElementWithoutNamespaces().ToString();
                BatchProcessDetail detail = new BatchProcessDetailFactory(context).CreateObject();
                detail.BatchProcessUid = batch.BatchProcessUid;
                // The detail names its patient by carrying the person's Uid as its own Uid.
                detail.Uid = person.PersonUid;
                // This runs before SaveChanges, so whatever it fills in on the detail is saved
                // along with the other new objects.
                new PatientMarketingBatchProcessHandler().GenerateDetailInfo(detail);
                context.SaveChanges();
                // Initialized after SaveChanges, so the services it hands out see the saved rows.
                scope.Initialize(host.RuntimeContext.DBConnection);

                var notice = scope.GetService<IPatientMarketingDocumentService>().GetRtfDocumentAsPdfForViewing(batch.BatchProcessUid, detail.BatchProcessDetailUid);

                // Details is passed as the assertion message, so a failed result shows its reason.
                Assert.True(notice.IsSuccess, notice.Details);
                using (var pdf = new PrmServerTextControl())
                {
                    pdf.Load(notice.ContentAsByteArray, BinaryStreamType.AdobePDF);
                    Assert.Contains("Your flu shot is due this month.", pdf.Text);
                }
            }
        }
    }
}
