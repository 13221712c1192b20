/*
 * Tests how RTF templates are filled from content sources. Each field instruction is written as
 * formatter name, a dot and a field name, optionally followed by Field layout XML. The interpreter
 * replaces the field's result text with the value the named formatter's content source writes as
 * XML for the root object. Most tests save a data formatter that ties a name and root type to a
 * content source class, save a template, and interpret it into a text control before reading its
 * text. FixedContentSource takes raw XML from a static field, which lets FillFixedTemplate share
 * one setup. The last tests call CaseContentSource and ProviderContentSource directly and parse
 * the XML they write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.FormattingTemplates;
using FrameworkBO.Host;
using FrameworkBO.Util.DataFormatters;
using Neo.Core;
using TXTextControl.Barcode;
using Xunit;

namespace FrameworkBO.Tests.Templates
{
    [Collection("Start")]
    public class TemplateTests
    {
        [Fact]
        public void CaseTemplateIsFilledWithTheValuesItsContentSourceWrites()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                PatientCase patientCase = new PatientCaseFactory(oc).CreateObject();
                patientCase.Name = "Knee rehabilitation";
                // The template expects CaseNumber to read 42, and it is set here through
                // CaseNumNull.
                patientCase.CaseNumNull = 42;
                patientCase.AuthorizationCode = "AUTH-7";
                patientCase.StartDate = new DateTime(2026, 3, 2);
                patientCase.EndDate = new DateTime(2026, 6, 30);

                ListDataFormatter formatter = new ListDataFormatterFactory(oc).CreateObject();
                formatter.Name = "Patient Case";
                formatter.RootObjectType = "PatientCase";
                // The formatter's Name, Patient Case, is the prefix before the dot in each
                // template field. This type name picks the content source that writes those
                // fields' values.
                formatter.ContentSourceAssemblyQualifiedName = typeof(CaseContentSource).AssemblyQualifiedName;
                // Only three fields are declared here, while the template also uses CasePhaseName.
                formatter.FieldDefinition = "<Fields><Field Name=\"CaseName\"/><Field Name=\"CaseNumber\"/><Field Name=\"CaseAuthorizationCode\"/></Fields>";

                ListFormattingTemplate template = new ListFormattingTemplateFactory(oc).CreateObject();
                template.Name = "Case summary";
                template.RootObjectType = "PatientCase";
                // Each field's result text is the field's own name, so that name still showing
                // after interpreting would mean the field was not filled.
                template.Template = @"{\rtf1\ansi Case {\field{\*\fldinst Patient Case.CaseName}{\fldrslt CaseName}} (no. {\field{\*\fldinst Patient Case.CaseNumber}{\fldrslt CaseNumber}})\par "
                    + @"Scan: {\field{\*\fldinst Patient Case.CaseAuthorizationCode<Field Layout=""QRCode""/>}{\fldrslt CaseAuthorizationCode}}\par "
                    + @"Phase: {\field{\*\fldinst Patient Case.CasePhaseName}{\fldrslt CasePhaseName}}}";
                oc.SaveChanges();

                var interpreter = new TemplateInterpreter(new TemplateInterpreter.UIParameters { UseContextObjects = true });
                using (var textControl = new PrmServerTextControl())
                {
                    // The server text control has to be created before anything can be written
                    // into it.
                    textControl.Create();
                    interpreter.Interpret(template, patientCase.PatientCaseUid, textControl, new RPNOptions(), oc);

                    Assert.Contains("Case Knee rehabilitation (no. 42)", textControl.Text);
                    // A field laid out as a QR code becomes a QR barcode of its value.
                    TXBarcodeControl barcode = Assert.Single(textControl.Barcodes).Barcode;
                    Assert.Equal(BarcodeType.QRCode, barcode.BarcodeType);
                    Assert.Equal("AUTH-7", barcode.Text);
                    // The case has no phase: its field is blanked, not left showing the field's name.
                    Assert.DoesNotContain("CasePhaseName", textControl.Text);
                }
            }
        }

        // A bullet whose text has an ampersand does not stop the template from being filled.
        [Fact]
        public void TemplateWithABulletTextHoldingAnAmpersandIsFilled()
        {
            // The ampersand reaches the content source escaped as &amp;, as XML requires. The List
            // layout with MaxLevel 1 should show the System element's text Joints.
            string text = FillFixedTemplate(
                "<Findings><FormattedList Format=\"xml\"><System>Joints<Finding>Knee &amp; hip pain</Finding></System></FormattedList></Findings>",
                @"{\field{\*\fldinst Fixed.Findings<Field Layout=""List"" MaxLevel=""1""/>}{\fldrslt Findings}}");

            Assert.Contains("Joints", text);
        }

        // A named list with text before it shows the text and the table, not the field's old text as well.
        [Fact]
        public void NamedListWithPreceedTextDropsTheFieldsOldText()
        {
            string text = FillFixedTemplate(
                "<Contacts Type=\"NamedList\"><Contact>Mother</Contact></Contacts>",
                @"Emergency: {\field{\*\fldinst Fixed.Contacts<Field PreceedText=""Contacts:""/>}{\fldrslt OldContactsText}} end");

            // Emergency: comes from the template and Contacts: from PreceedText, so the two appear
            // back to back once the field's result text is replaced.
            Assert.Contains("Emergency: Contacts:", text);
            Assert.DoesNotContain("OldContactsText", text);
        }

        // The page break put in for an embedded PDF attachment overwrites none of the text after its field.
        [Fact]
        public void EmbeddedPdfAttachmentKeepsTheTextAfterItsField()
        {
            // data starts as null here. The makeData callback replaces it with XML built in the
            // same context the template is later filled from.
            string text = FillFixedTemplate(null, @"Scan: {\field{\*\fldinst Fixed.AttachmentContent}{\fldrslt Scan}} signed", oc =>
            {
                byte[] pdf;
                // A PDF holding the text Referral letter is made in memory to serve as the
                // attachment's stored content.
                using (var document = new PrmServerTextControl())
                {
                    document.Create();
                    document.Text = "Referral letter";
                    document.Save(out pdf, TXTextControl.BinaryStreamType.AdobePDF);
                }
                Attachment attachment = new AttachmentFactory(oc).CreateObject();
                // The type and size describe the PDF bytes stored below in the raw attachment,
                // which is created under the attachment's Uid.
                attachment.AttachmentContentType = "pdf";
                attachment.AttachmentContentSize = pdf.Length;
                RawAttachment raw = new RawAttachmentFactory(oc).CreateObject(attachment.AttachmentUid);
                raw.AttachmentContent = pdf;
                // BinaryFile true, together with the attachment's Uid, points the
                // AttachmentContent field at the PDF just stored.
                return "<AttachmentContent BinaryFile=\"true\"><Attachment AttachmentUid=\"" + attachment.AttachmentUid + "\"/></AttachmentContent>";
            }, new TemplateInterpreter(new TemplateInterpreter.TemplateParameters(new ListCustomNotePrint.CustomNoteParameters { embedAttachments = true })));

            // The form feed shows that a page break was put into the text.
            Assert.Contains("\f", text);
            // With the form feeds and trailing whitespace such as the paragraph end removed, the
            // text must still end in signed, the word that follows the field.
            Assert.EndsWith(" signed", text.Replace("\f", "").TrimEnd());
        }

        /// <summary>
        /// The default fill uses no data builder and an interpreter that works with context
        /// objects.
        /// </summary>
        static string FillFixedTemplate(string data, string field)
        {
            return FillFixedTemplate(data, field, null, new TemplateInterpreter(new TemplateInterpreter.UIParameters { UseContextObjects = true }));
        }

        /// <summary>
        /// Each call starts a host and a fresh context, so every test gets its own case, formatter
        /// and template. The formatter is named Fixed, so fields written as Fixed.X are served by
        /// FixedContentSource.
        /// </summary>
        static string FillFixedTemplate(string data, string field, Func<ObjectContext, string> makeData, TemplateInterpreter interpreter)
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                // makeData runs first so the objects it creates are saved by the single
                // SaveChanges below.
                if (makeData != null)
                    data = makeData(oc);
                PatientCase patientCase = new PatientCaseFactory(oc).CreateObject();
                ListDataFormatter formatter = new ListDataFormatterFactory(oc).CreateObject();
                formatter.Name = "Fixed";
                formatter.RootObjectType = "PatientCase";
                formatter.ContentSourceAssemblyQualifiedName = typeof(FixedContentSource).AssemblyQualifiedName;
                // No fields are declared, and FixedContentSource ignores the requested fields and
                // writes Data whole.
                formatter.FieldDefinition = "<Fields/>";
                ListFormattingTemplate template = new ListFormattingTemplateFactory(oc).CreateObject();
                template.Name = "Fixed";
                template.RootObjectType = "PatientCase";
                // Wraps the field markup in a minimal RTF document that ends with a paragraph
                // mark.
                template.Template = @"{\rtf1\ansi " + field + @"\par}";
                oc.SaveChanges();

                // Data is static and set just before interpreting, so two fills must not overlap.
                // Tests in the same xUnit collection, Start, do not run in parallel.
                FixedContentSource.Data = data;
                using (var textControl = new PrmServerTextControl())
                {
                    textControl.Create();
                    interpreter.Interpret(template, patientCase.PatientCaseUid, textControl, new RPNOptions(), oc);
                    // The text is read while the control is still alive, before it is disposed.
                    return textControl.Text;
                }
            }
        }

        // Writes the data a test sets, under the case.
        public class FixedContentSource : ContentSourceBase
        {
            /// <summary>
            /// Raw XML that a test sets, written unchanged by both Load overloads.
            /// </summary>
            public static string Data;

            /// <summary>
            /// The root-level load opens the output and wraps Data in a PatientCase element. Save
            /// later returns what TerminateOutput gives.
            /// </summary>
            public override void Load(ObjectContext context, string fieldsRequestedDocument, Guid rootObjectUid, string data, string fieldParameters)
            {
                InitializeOutput();
                writer.WriteStartElement("PatientCase");
                writer.WriteRaw(Data);
                writer.WriteEndElement();
            }

            /// <summary>
            /// When nested under another writer, Data is written without a wrapper, and the prefix
            /// and requested fields are ignored.
            /// </summary>
            public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext context, string fieldsRequestedDocument, Guid rootObjectUid, string data, string fieldParameters)
            {
                inWriter.WriteRaw(Data);
            }

            public override string Save()
            {
                // An empty string comes back when writer was never set, as when only the nested
                // Load has run.
                return writer == null ? "" : TerminateOutput();
            }

            public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification, cyviRix.FrameworkBO.Util.ChartAccess.RestrictedPatient restrictedPatientInfo)
            {
                // Navigation never moves, so any query resolves to the starting Uid alone.
                return new List<Guid> { fromUid };
            }
        }

        // A case with no case type still lists its modules, with an empty CaseType.
        [Fact]
        public void CaseWithoutACaseTypeStillListsItsModules()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                // A null case type name leaves CaseTypeUid unset.
                PatientCase patientCase = NewCaseWithModule(oc, null, "<Module><Row VisitDate=\"03/09/2026\"><data><Pain Value=\"4\" Label=\"Pain\"/></data></Row></Module>");

                XElement module = LoadCase(oc, patientCase).Descendants("CaseModule").Single();
                Assert.Equal("Intake", (string)module.Attribute("Name"));
                // Casting a missing attribute to string gives null, so this also checks that
                // CaseType is written, as an empty value.
                Assert.Equal("", (string)module.Attribute("CaseType"));
            }
        }

        // A module row without data is closed like any other, so the next row is its sibling, not its child.
        [Fact]
        public void CaseModuleRowWithoutDataDoesNotSwallowTheNextRow()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                // The first row is self-closing with no data element, and the second row holds one
                // Pain value.
                PatientCase patientCase = NewCaseWithModule(oc, "Physiotherapy",
                    "<Module><Row VisitDate=\"03/02/2026\"/><Row VisitDate=\"03/09/2026\"><data><Pain Value=\"4\" Label=\"Pain\"/></data></Row></Module>");

                List<XElement> rows = LoadCase(oc, patientCase).Descendants("CaseModuleDetail").Single().Element("Table").Elements("Row").ToList();
                Assert.Equal(2, rows.Count);
                // Each row's columns are its visit date followed by its data values: the first row
                // has only the date, the second the date and 4.
                Assert.Equal(new[] { "03/02/2026" }, rows[0].Elements("Column").Select(c => c.Value));
                Assert.Equal(new[] { "03/09/2026", "4" }, rows[1].Elements("Column").Select(c => c.Value));
            }
        }

        // Two referred-to providers with an office phone give one OfficePhone element holding both numbers.
        [Fact]
        public void ProvidersSharingAPhoneTypeGetOneElementForIt()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                var relations = new List<PatientProviderRelationship>();
                // Two doctors, each with one office phone, are linked through separate provider
                // relationships.
                foreach (string number in new[] { "555-0100", "555-0111" })
                {
                    Person doctor = new PersonFactory(oc).CreateObject();
                    doctor.Phone1.PhoneType = "Office";
                    doctor.Phone1.PhoneNumber = number;
                    Provider provider = new ProviderFactory(oc).CreateObject();
                    provider.PersonUid = doctor.PersonUid;
                    PatientProviderRelationship relation = new PatientProviderRelationshipFactory(oc).CreateObject();
                    relation.ProviderUid = provider.ProviderUid;
                    relations.Add(relation);
                }
                oc.SaveChanges();

                var text = new StringWriter();
                var writer = new XmlTextWriter(text);
                writer.WriteStartElement("Root");
                // The nested Load writes under Root with the ReferTo prefix, which is why the
                // element read below is named ReferToProviderOfficePhone. The relations are passed
                // in directly instead of being navigated from a Uid.
                new ProviderContentSource { UseContextObjects = true }.Load(writer, "ReferTo", oc, "<Fields><Field Name=\"ReferToProviderPhones\"/></Fields>", relations, null);
                writer.WriteEndElement();

                // Single fails if each provider got its own element, so passing it shows that both
                // numbers share one.
                string officePhones = XElement.Parse(text.ToString()).Descendants("ReferToProviderOfficePhone").Single().Value;
                Assert.Contains("555-0100", officePhones);
                Assert.Contains("555-0111", officePhones);
            }
        }

        /// <summary>
        /// Saves a case with one module named Intake holding moduleData. A case type row is created
        /// and linked only when a name is given.
        /// </summary>
        private static PatientCase NewCaseWithModule(ObjectContext oc, string caseTypeName, string moduleData)
        {
            PatientCase patientCase = new PatientCaseFactory(oc).CreateObject();
            patientCase.Name = "Back pain";
            patientCase.StartDate = new DateTime(2026, 3, 2);
            if (caseTypeName != null)
            {
                ListMisc caseType = new ListMiscFactory(oc).CreateObject();
                caseType.Name = caseTypeName;
                patientCase.CaseTypeUid = caseType.MiscUid;
            }
            PatientCaseModuleData module = new PatientCaseModuleDataFactory(oc).CreateObject();
            module.PatientCaseUid = patientCase.PatientCaseUid;
            module.Name = "Intake";
            module.ModuleData = moduleData;
            oc.SaveChanges();
            return patientCase;
        }

        /// <summary>
        /// Loads the case at root level through CaseContentSource and parses what Save returns. The
        /// tests then read module elements from that output, though only CaseName is requested.
        /// </summary>
        private static XElement LoadCase(ObjectContext oc, PatientCase patientCase)
        {
            var contentSource = new CaseContentSource { UseContextObjects = true };
            contentSource.Load(oc, "<Fields><Field Name=\"CaseName\"/></Fields>", patientCase.PatientCaseUid, null, null);
            return XDocument.Parse(contentSource.Save()).Root;
        }
    }
}
