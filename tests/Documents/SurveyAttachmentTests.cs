using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.PatientResponsibilityEstimator;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Documents
{
    [Collection("Start")]
    public class SurveyAttachmentTests
    {
        // The survey utility files a document into the patient's chart, as the cost estimate (from the start's container)
        // does with its PDF once the client's estimate licence check has passed (no licence is made; the test begins behind
        // it): a group for the file linked to the patient's person, the attachment and its content, under the attachment
        // type the estimate names, made on first use and reused afterwards.
        [Fact]
        public void SurveyUtilityFilesTheEstimatePdfUnderOneAttachmentType()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                Person person = new PersonFactory(context).CreateObject();
                Patient patient = new PatientFactory(context).CreateObject();
                patient.PersonUid = person.PersonUid;
                context.SaveChanges();
                byte[] pdf = { 0x25, 0x50, 0x44, 0x46, 0x2d };

                Guid first, second;
                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var estimator = scope.GetService<IPatientResponsibilityEstimatorService>();
                    first = estimator.AttachEstimatePdfToPatient(patient.PatientUid, pdf, "Estimate-1.pdf").NewAttachmentUid;
                    second = estimator.AttachEstimatePdfToPatient(patient.PatientUid, pdf, "Estimate-2.pdf").NewAttachmentUid;
                }

                var after = new ObjectContext();
                Attachment attachment = new AttachmentFactory(after).FindObject(first);
                Assert.Equal("Estimate-1.pdf", attachment.FileName);
                Assert.Equal(pdf, new RawAttachmentFactory(after).FindFirst("AttachmentUid = {0}", first).AttachmentContent);
                Assert.Equal(person.PersonUid, new RelAttachmentGroupFactory(after).FindFirst("AttachmentGroupUid = {0}", attachment.AttachmentGroupUid).PersonUid);
                ListAttachmentType type = new ListAttachmentTypeFactory(after).Find("Name = {0}", "Patient Responsibility Estimate").Single();
                Assert.Equal(type.AttachmentTypeUid, attachment.AttachmentTypeUid);
                Assert.Equal(type.AttachmentTypeUid, new AttachmentFactory(after).FindObject(second).AttachmentTypeUid);
            }
        }
    }
}
