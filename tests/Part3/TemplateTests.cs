using System;
using System.IO;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.FormattingTemplates;
using FrameworkBO.Host;
using FrameworkBO.Util.DataFormatters;
using Neo.Core;
using TXTextControl.Barcode;
using Xunit;

namespace FrameworkBO.Tests.Part3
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
                patientCase.CaseNumNull = 42;
                patientCase.AuthorizationCode = "AUTH-7";
                patientCase.StartDate = new DateTime(2026, 3, 2);
                patientCase.EndDate = new DateTime(2026, 6, 30);

                ListDataFormatter formatter = new ListDataFormatterFactory(oc).CreateObject();
                formatter.Name = "Patient Case";
                formatter.RootObjectType = "PatientCase";
                formatter.ContentSourceAssemblyQualifiedName = typeof(CaseContentSource).AssemblyQualifiedName;
                formatter.FieldDefinition = "<Fields><Field Name=\"CaseName\"/><Field Name=\"CaseNumber\"/><Field Name=\"CaseAuthorizationCode\"/></Fields>";

                ListFormattingTemplate template = new ListFormattingTemplateFactory(oc).CreateObject();
                template.Name = "Case summary";
                template.RootObjectType = "PatientCase";
                template.Template = @"{\rtf1\ansi Case {\field{\*\fldinst Patient Case.CaseName}{\fldrslt CaseName}} (no. {\field{\*\fldinst Patient Case.CaseNumber}{\fldrslt CaseNumber}})\par "
                    + @"Scan: {\field{\*\fldinst Patient Case.CaseAuthorizationCode<Field Layout=""QRCode""/>}{\fldrslt CaseAuthorizationCode}}\par "
                    + @"Phase: {\field{\*\fldinst Patient Case.CasePhaseName}{\fldrslt CasePhaseName}}}";
                oc.SaveChanges();

                var interpreter = new TemplateInterpreter(new TemplateInterpreter.UIParameters { UseContextObjects = true });
                using (var textControl = new PrmServerTextControl())
                {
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
    }
}
