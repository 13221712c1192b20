/*
 * Exercises two content sources behind template filling. The first test fills an RTF template
 * through a ListDataFormatter that names ResultsTrackingContentSource by an assembly-qualified
 * string, with an observation order as the root. The second test loads AttachmentContentSource
 * directly for a group and reads each attachment's ApprovalStatus from the saved XML.
 * NewAttachmentGroup and NewAttachment build groups that always start with one attachment at
 * display order 1.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.FormattingTemplates;
using FrameworkBO.Host;
using FrameworkBO.Util.DataFormatters;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Templates
{
    /// <summary>
    /// Template filling with the results-tracking content source, which writes a lab order and, through the
    /// attachment content source, the attachment groups linked to it.
    /// </summary>
    [Collection("Start")]
    public class ResultsTemplateTests
    {
        [Fact]
        public void ResultsTemplateShowsTheOrderAndItsLinkedAttachmentGroup()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                ListObservationItem lipidPanel = new ListObservationItemFactory(oc).CreateObject();
                lipidPanel.Name = "Lipid panel";
                ListLaboratory laboratory = new ListLaboratoryFactory(oc).CreateObject();
                laboratory.Name = "Central Lab";
                ObservationOrder order = new ObservationOrderFactory(oc).CreateObject();
                // The order refers to the item and the laboratory by uid, and their names are what
                // the Description and Laboratory fields show.
                order.ObservationUid = lipidPanel.ObservationItemUid;
                order.LaboratoryUid = laboratory.LaboratoryUid;
                // The abnormal flag code H is expected to appear as High Abnormal in
                // ResultsRating.
                order.AbnormalFlagCode = "H";
                AttachmentGroup group = NewAttachmentGroup(oc, "Lab report");
                // The group reaches the results template only through this link row, which ties it
                // to the order by ObservationOrderUid.
                RelAttachmentGroup link = new RelAttachmentGroupFactory(oc).CreateObject();
                link.AttachmentGroupUid = group.AttachmentGroupUid;
                link.ObservationOrderUid = order.ObservationOrderUid;

                ListDataFormatter formatter = new ListDataFormatterFactory(oc).CreateObject();
                formatter.Name = "Results";
                formatter.RootObjectType = "PatientResults";
                // The type is given as a string: its namespace and name, plus the name of the
                // assembly that holds AttachmentContentSource.
                formatter.ContentSourceAssemblyQualifiedName = "FrameworkBO.Util.DataFormatters.ResultsTrackingContentSource, " + typeof(AttachmentContentSource).Assembly.GetName().Name;
                formatter.FieldDefinition = "<Fields><Field Name=\"Description\"/><Field Name=\"ResultsRating\"/><Field Name=\"Laboratory\"/><Field Name=\"AttachmentGroupName\"/></Fields>";
                ListFormattingTemplate template = new ListFormattingTemplateFactory(oc).CreateObject();
                template.Name = "Result letter";
                template.RootObjectType = "PatientResults";
                // The field instructions use the prefix Results, which matches the formatter's
                // Name, while both RootObjectType values are PatientResults.
                template.Template = @"{\rtf1\ansi Result {\field{\*\fldinst Results.Description}{\fldrslt Description}}: {\field{\*\fldinst Results.ResultsRating}{\fldrslt ResultsRating}}\par "
                    + @"Lab: {\field{\*\fldinst Results.Laboratory}{\fldrslt Laboratory}}\par "
                    + @"Attached: {\field{\*\fldinst Results.AttachmentGroupName}{\fldrslt AttachmentGroupName}}}";
                oc.SaveChanges();

                var interpreter = new TemplateInterpreter(new TemplateInterpreter.UIParameters { UseContextObjects = true });
                using (var textControl = new PrmServerTextControl())
                {
                    textControl.Create();
                    // The order's uid is passed as the root object id.
                    interpreter.Interpret(template, order.ObservationOrderUid, textControl, new RPNOptions(), oc);

                    // The control's plain text joins each field's result with the template's
                    // literal text, so the whole line can be matched at once.
                    Assert.Contains("Result Lipid panel: High Abnormal", textControl.Text);
                    Assert.Contains("Lab: Central Lab", textControl.Text);
                    Assert.Contains("Attached: Lab report", textControl.Text);
                }
            }
        }

        // An approved attachment states who approved it and when; one without an approval row is not approved.
        [Fact]
        public void AttachmentApprovalStatusNamesTheApproverAndDate()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                AttachmentGroup group = NewAttachmentGroup(oc, "Consent");
                // The group's first attachment, made by NewAttachmentGroup, is reached through the
                // AttachmentAttachmentGroup relation. The second attachment, at display order 2,
                // gets no approval row.
                Attachment approved = group.AttachmentAttachmentGroup.First();
                approved.Approved = true;
                Attachment pending = NewAttachment(oc, group, "pending.pdf", 2);
                Person approver = new PersonFactory(oc).CreateObject();
                approver.FullNameFormal = "Stone, Eva";
                UserPRM user = new UserPRMFactory(oc).CreateObject();
                user.PersonUid = approver.PersonUid;
                // The approval points to the user row, and that row's PersonUid leads to the
                // formal name shown as the approver.
                AttachmentApproval approval = oc.CreateObject<AttachmentApproval>();
                approval.AttachmentUid = approved.AttachmentUid;
                approval.ApprovedByUserPRM = user;
                approval.ApprovedDate = new DateTime(2026, 3, 9, 14, 30, 0);
                RelAttachmentGroup link = new RelAttachmentGroupFactory(oc).CreateObject();
                link.AttachmentGroupUid = group.AttachmentGroupUid;
                oc.SaveChanges();

                var contentSource = new AttachmentContentSource
                {
                    UseContextObjects = true,
                    TemplateParameters = new TemplateInterpreter.TemplateParameters(new ListCustomNotePrint.CustomNoteParameters())
                };
                // The field definition is an empty Root element, and the group's uid is the root
                // id.
                contentSource.Load(oc, "<Root/>", group.AttachmentGroupUid, null, null);

                // Attachment elements without an AttachmentUid attribute are filtered out before
                // matching by uid.
                var attachments = XDocument.Parse(contentSource.Save()).Descendants("Attachment").Where(a => a.Attribute("AttachmentUid") != null).ToList();
                string approvedStatus = attachments.Single(a => (string)a.Attribute("AttachmentUid") == approved.AttachmentUid.ToString()).Attribute("ApprovalStatus").Value;
                Assert.StartsWith("Approved by: Stone, Eva", approvedStatus);
                // The date is printed as month, day and year with a 12-hour clock, so the 14:30
                // set above reads 02:30 PM.
                Assert.EndsWith("Approved on: 03/09/2026 02:30 PM", approvedStatus);
                // Without an approval row, the status is this fixed sentence instead of an
                // approver and a date.
                Assert.Equal("Attachment is not approved.", attachments.Single(a => (string)a.Attribute("AttachmentUid") == pending.AttachmentUid.ToString()).Attribute("ApprovalStatus").Value);
            }
        }

        private static AttachmentGroup NewAttachmentGroup(ObjectContext oc, string name)
        {
            AttachmentGroup group = new AttachmentGroupFactory(oc).CreateObject();
            group.Name = name;
            // Each group starts with one attachment named after the group with .pdf appended, at
            // display order 1.
            NewAttachment(oc, group, name + ".pdf", 1);
            return group;
        }

        private static Attachment NewAttachment(ObjectContext oc, AttachmentGroup group, string fileName, int displayOrder)
        {
            Attachment attachment = new AttachmentFactory(oc).CreateObject();
            attachment.AttachmentGroupUid = group.AttachmentGroupUid;
            attachment.FileName = fileName;
            attachment.DisplayOrder = displayOrder;
            return attachment;
        }
    }
}
