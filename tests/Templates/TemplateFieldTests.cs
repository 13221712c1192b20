using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters;
using cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceMappers;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.FormattingTemplates;
using FrameworkBO.Host;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;
using Neo.Core;
using TXTextControl;
using Xunit;

namespace FrameworkBO.Tests.Templates
{
    [Collection("Start")]
    public class TemplateFieldTests
    {
        // A template that uses a field both plainly and as a dynamic field (same name, with a DynamicId) asks its
        // content source for both: the dynamic one is not taken for a duplicate of the plain one.
        [Fact]
        public void ADynamicFieldIsRequestedBesideThePlainFieldOfTheSameName()
        {
            var provider = new ContentProvider("Custom Patient", Guid.NewGuid(), "", "Patient");

            provider.AddTemplateField(new[] { new KeyValuePair<string, string>("Name", "PatientUDData") });
            provider.AddTemplateField(new[] { new KeyValuePair<string, string>("Name", "PatientUDData"), new KeyValuePair<string, string>("DynamicId", "7") });

            Assert.Equal(new[] { null, "7" }, provider.TemplateFields.Elements("Field").Select(f => (string)f.Attribute("DynamicId")).ToArray());
        }

        // A diagnosis chosen on a custom form with only its ICD-10 code (no ICD-9 code) is written as "(code) description".
        [Fact]
        public void ADiagnosisWithOnlyAnIcd10CodeIsFormatted()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<PT_CUS_Dx ControlType=\"MobileFindDiagnosis\" Code10=\"F32.9\" Description=\"Major depressive disorder\"/>");

            string value = new CustomPatientFormatter(new FormatterInfoDto()).GetControlXmlValue(doc.DocumentElement);

            Assert.Equal("(F32.9) Major depressive disorder", value);
        }

        // A text attachment placed into a document by its template field keeps its non-ASCII letters.
        [Fact]
        public void ATextAttachmentKeepsItsAccentedLetters()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                Attachment attachment = new AttachmentFactory(oc).CreateObject();
                RawAttachment raw = new RawAttachmentFactory(oc).CreateObject();
                raw.Attachment = attachment;
                raw.AttachmentContent = Encoding.UTF8.GetBytes("Befund: Müller, Größe normal");
                oc.SaveChanges();
                var group = new XElement("AttachmentGroup", new XElement("Attachment",
                    new XAttribute("FileExtension", "txt"), new XAttribute("FileName", "befund.txt"),
                    new XAttribute("AttachmentUid", attachment.AttachmentUid), new XAttribute("AttachmentContentSize", raw.AttachmentContent.Length)));

                using (var textControl = new PrmServerTextControl())
                {
                    textControl.Create();
                    textControl.Load(@"{\rtf1\ansi Report: {\field{\*\fldinst Visit.Attachments}{\fldrslt Attachments}}\par}", StringStreamType.RichTextFormat);
                    var field = new TXTextControlUtil.FieldInfo(textControl.TextFields.Cast<TextField>().First());

                    new AttachmentMapper().MapToField(textControl, textControl.HeadersAndFooters, field, group, oc, new TemplateInterpreter.UIParameters());

                    Assert.Contains("Befund: Müller, Größe normal", textControl.Text);
                }
            }
        }
    }
}
