/*
 * Checks the Rx consent path from start to finish. One context saves a visit, its patient and
 * person, and a visit-rooted RTF template with a listed formatting-model row that carries the same
 * Uid and name. The consent service is then called in a second context for that template. A third
 * context reads the group, its visit link and the single attachment back, so the asserts see only
 * what SaveChanges actually wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// Rx consent forms: each chosen template is filled for the visit into an RTF attachment of its own, in a new
    /// attachment group linked to the visit and the patient and named after the template and the visit date.
    /// </summary>
    [Collection("Start")]
    public class RxConsentFormTests
    {
        [Fact]
        public void ConsentFormBecomesAVisitAttachmentNamedWithTheVisitDate()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var oc = new ObjectContext();
                Person person = new PersonFactory(oc).CreateObject();
                Patient patient = new PatientFactory(oc).CreateObject();
                patient.PersonUid = person.PersonUid;
                Visit visit = new VisitFactory(oc).CreateObject();
                visit.PatientUid = patient.PatientUid;
                visit.VisitDate = new DateTime(2026, 2, 3);
                ListFormattingTemplate template = new ListFormattingTemplateFactory(oc).CreateObject();
                template.Name = "Opioid consent";
                template.RootObjectType = "Visit";
                template.Template = @"{\rtf1\ansi I agree to the opioid treatment agreement.\par}";
                ViewFindFormattingModelCDA listed = new ViewFindFormattingModelCDAFactory(oc).CreateObject();
                listed.PKUid = template.FormattingTemplateUid;
                listed.Name = template.Name;
                oc.SaveChanges();

                var context = new ObjectContext();
                Guid attachmentType = Guid.NewGuid();
                // The call itself stores nothing. The group, link and attachment reach the
                // database only when the test saves the passed context after checking IsSuccess,
                // so the service must create them in that context.
                var result = server.Container.GetInstance<IFormGenerateFromTemplateService>().GenerateRxConsentFromVisit(
                    context, new[] { template.FormattingTemplateUid }, visit.VisitUid, attachmentType, Guid.Empty, person.PersonUid);
                Assert.True(result.IsSuccess);
                context.SaveChanges();

                var check = new ObjectContext();
                // Single() requires exactly one group link for the visit, so generating a second
                // consent for the same visit would make this throw.
                RelAttachmentGroup link = new RelAttachmentGroupFactory(check).Find("VisitUid = {0}", visit.VisitUid).Single();
                Assert.Equal(person.PersonUid, link.PersonUid);
                // The group name is the template name, a space, and the visit date in the current
                // culture's short date format. The expected value is built with the same
                // ToShortDateString call so it does not depend on the culture.
                Assert.Equal("Opioid consent " + new DateTime(2026, 2, 3).ToShortDateString(), link.AttachmentGroup.Name);
                Attachment attachment = link.AttachmentGroup.AttachmentAttachmentGroup.Single();
                Assert.Equal(attachmentType, attachment.AttachmentTypeUid);
                Assert.Equal(template.FormattingTemplateUid, attachment.FormattingTemplateUid);
                // The attachment is stored as an RTF file, and its type and template Uids are the
                // ones passed to the service and chosen.
                Assert.EndsWith(".rtf", attachment.FileName);
                // The stored bytes are read as ASCII. The template's plain sentence must come
                // through the fill unchanged inside the RTF body.
                Assert.Contains("I agree to the opioid treatment agreement.", Encoding.ASCII.GetString(attachment.AttachmentData));
            }
        }
    }
}
