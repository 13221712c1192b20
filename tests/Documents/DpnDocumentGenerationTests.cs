/*
 * End-to-end checks of the DPN generator, run inside a started server host. Each test stores a
 * patient, a visit, a visit procedure and an RTF formatting template in one ObjectContext and
 * saves them. It then calls the generator with a second context and an order-action XML that names
 * the template by uid. The generator returns the uid of a RelAttachmentGroup as its result. Each
 * test saves the generator's context and reads that group back in a further context to inspect the
 * single attachment's name and content. The send-document test also checks the patient's
 * disclosure audit.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using AppService.Core.Models.FND.DPN;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces.SendDocuments;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Documents
{
    /// <summary>
    /// The DPN document generator (IDpnGenerateDocuments from the start's container): an order action's formatting
    /// model is filled into an RTF attachment of a new generated-document group, for a document to send (named after the
    /// procedure, the disclosure audited) or for the order action itself (named after the template and visit date).
    /// </summary>
    [Collection("Start")]
    public class DpnDocumentGenerationTests
    {
        /// <summary>
        /// The send-document path: the order action's DefaultFormattingModelCDAUid picks the
        /// template, and the attachment name joins the template name, the procedure code in
        /// parentheses and the procedure's short description.
        /// </summary>
        [Fact]
        public void DpnOrderActionTemplateBecomesAGeneratedDocumentWithADisclosureAudit()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var oc = new ObjectContext();
                Person person = new PersonFactory(oc).CreateObject();
                person.FirstName = "Ana";
                person.LastName = "Rivera";
                Patient patient = new PatientFactory(oc).CreateObject(person.PersonUid);
                patient.PersonUid = person.PersonUid;
                Visit visit = new VisitFactory(oc).CreateObject();
                visit.PatientUid = patient.PatientUid;
                visit.VisitDate = new DateTime(2026, 5, 4);
                // The ListProcedure supplies the code and short description that end up in the
                // attachment name.
                ListProcedure mri = new ListProcedureFactory(oc).CreateObject();
                mri.Code = "70551";
                mri.ShortDescription = "MRI brain";
                VisitProcedure procedure = new VisitProcedureFactory(oc).CreateObject();
                procedure.VisitUid = visit.VisitUid;
                procedure.ProcedureUid = mri.ProcedureUid;
                ListFormattingTemplate letter = new ListFormattingTemplateFactory(oc).CreateObject();
                letter.Name = "Imaging order letter";
                letter.RootObjectType = "Visit";
                letter.Template = @"{\rtf1\ansi Please schedule the imaging ordered today.\par}";
                // The ViewFindFormattingModelCDA row lists the template under its own uid as
                // PKUid, the same uid the order-action XML carries below.
                ViewFindFormattingModelCDA listed = new ViewFindFormattingModelCDAFactory(oc).CreateObject();
                listed.PKUid = letter.FormattingTemplateUid;
                listed.Name = letter.Name;
                // Everything is saved first, so the generator, working on a new context, can find
                // these rows by uid.
                oc.SaveChanges();

                var context = new ObjectContext();
                // The visit procedure is reloaded in the generator's context rather than passed
                // over from oc.
                VisitProcedure ordered = context.GetObject<VisitProcedure>(procedure.VisitProcedureUid);
                var actionXml = new XmlDocument();
                // Only the DefaultFormattingModelCDAUid element is given; the second test uses
                // FormattingModelCDAUid instead.
                actionXml.LoadXml("<OrderActions><OrderAction><DefaultFormattingModelCDAUid>" + letter.FormattingTemplateUid + "</DefaultFormattingModelCDAUid></OrderAction></OrderActions>");
                // The null arguments are left unset; the order-action DTO carries the reloaded
                // procedure and its uid, and the current user is a fresh uid with no stored user
                // row.
                var result = server.Container.GetInstance<IDpnGenerateDocuments>().GenerateDocumentsForSendDocument(ordered, context, null, actionXml,
                    new VisitProcedureOrderAction { VisitProcedure = ordered, VisitProcedureUid = ordered.VisitProcedureUid },
                    new CurrentUserDto { UserUid = Guid.NewGuid() }, null);
                // GetErrorDescription becomes the failure message if generation does not succeed.
                Assert.True(result.IsSuccess, result.GetErrorDescription());
                context.SaveChanges();

                var check = new ObjectContext();
                // result.Result is the uid of the new RelAttachmentGroup, which is tied to the
                // procedure's visit.
                RelAttachmentGroup group = new RelAttachmentGroupFactory(check).FindObject(result.Result);
                Assert.Equal(visit.VisitUid, group.VisitUid);
                Attachment attachment = group.AttachmentGroup.AttachmentAttachmentGroup.Single();
                // Worked name: the template name, then the code in parentheses, then the short
                // description.
                Assert.Equal("Imaging order letter (70551) MRI brain", attachment.Name);
                Assert.Equal(SystemGuid.AttachmentTypeGeneratedDocument, attachment.AttachmentTypeUid);
                // The RTF body text comes through unchanged in the raw attachment bytes, read as
                // ASCII.
                Assert.Contains("Please schedule the imaging ordered today.", Encoding.ASCII.GetString(attachment.RawAttachment.AttachmentContent));
                // Exactly one disclosure audit exists for the patient, and it is named after the
                // template rather than after the attachment.
                RecordDisclosureAudit audit = new RecordDisclosureAuditFactory(check).Find("PatientUid = {0}", patient.PatientUid).Cast<RecordDisclosureAudit>().Single();
                Assert.Equal("Imaging order letter", audit.DocumentName);
            }
        }

        /// <summary>
        /// The plain order-action path: FormattingModelCDAUid picks the template, no user or
        /// order-action DTO is passed, and the attachment name is the template name followed by the
        /// visit date.
        /// </summary>
        [Fact]
        public void DpnOrderActionFormattingModelBecomesAnAttachmentNamedWithTheVisitDate()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var oc = new ObjectContext();
                Person person = new PersonFactory(oc).CreateObject();
                Patient patient = new PatientFactory(oc).CreateObject(person.PersonUid);
                patient.PersonUid = person.PersonUid;
                Visit visit = new VisitFactory(oc).CreateObject();
                visit.PatientUid = patient.PatientUid;
                visit.VisitDate = new DateTime(2026, 5, 4);
                VisitProcedure procedure = new VisitProcedureFactory(oc).CreateObject();
                procedure.VisitUid = visit.VisitUid;
                ListFormattingTemplate instructions = new ListFormattingTemplateFactory(oc).CreateObject();
                instructions.Name = "Prep instructions";
                // The template's root object is the visit procedure itself, the object passed to
                // GenerateDocuments.
                instructions.RootObjectType = "VisitProcedure";
                instructions.Template = @"{\rtf1\ansi Nothing to eat after midnight.\par}";
                ViewFindFormattingModelCDA listed = new ViewFindFormattingModelCDAFactory(oc).CreateObject();
                listed.PKUid = instructions.FormattingTemplateUid;
                listed.Name = instructions.Name;
                oc.SaveChanges();

                var context = new ObjectContext();
                var actionXml = new XmlDocument();
                actionXml.LoadXml("<OrderActions><OrderAction><FormattingModelCDAUid>" + instructions.FormattingTemplateUid + "</FormattingModelCDAUid></OrderAction></OrderActions>");
                var result = server.Container.GetInstance<IDpnGenerateDocuments>().GenerateDocuments(
                    context.GetObject<VisitProcedure>(procedure.VisitProcedureUid), context, null, actionXml);
                Assert.True(result.IsSuccess, result.GetErrorDescription());
                context.SaveChanges();

                // The group is read in a fresh context; it carries both the visit and, as
                // PersonUid, the patient uid.
                RelAttachmentGroup group = new RelAttachmentGroupFactory(new ObjectContext()).FindObject(result.Result);
                Assert.Equal(visit.VisitUid, group.VisitUid);
                Assert.Equal(patient.PatientUid, group.PersonUid);
                Attachment attachment = group.AttachmentGroup.AttachmentAttachmentGroup.Single();
                // ToShortDateString follows the current culture, so the expected name is built the
                // same way rather than written out.
                Assert.Equal("Prep instructions " + new DateTime(2026, 5, 4).ToShortDateString(), attachment.Name);
                // Here the content is read through AttachmentData instead of RawAttachment.
                Assert.Contains("Nothing to eat after midnight.", Encoding.ASCII.GetString(attachment.AttachmentData));
            }
        }
    }
}
