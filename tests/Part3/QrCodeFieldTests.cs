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
    public class QrCodeFieldTests
    {
        // A template field laid out as a QR code gets a QR barcode of the field's value in place of the field.
        [Fact]
        public void QrCodeFieldBecomesAQrBarcodeOfItsValue()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                PatientCase patientCase = new PatientCaseFactory(oc).CreateObject();
                patientCase.Name = "Knee rehabilitation";
                patientCase.AuthorizationCode = "https://portal.example/case/AUTH-7";

                ListDataFormatter formatter = new ListDataFormatterFactory(oc).CreateObject();
                formatter.Name = "Patient Case";
                formatter.RootObjectType = "PatientCase";
                formatter.ContentSourceAssemblyQualifiedName = typeof(CaseContentSource).AssemblyQualifiedName;
                formatter.FieldDefinition = "<Fields><Field Name=\"CaseAuthorizationCode\"/></Fields>";

                ListFormattingTemplate template = new ListFormattingTemplateFactory(oc).CreateObject();
                template.Name = "Case link";
                template.RootObjectType = "PatientCase";
                template.Template = @"{\rtf1\ansi Scan: {\field{\*\fldinst Patient Case.CaseAuthorizationCode<Field Layout=""QRCode""/>}{\fldrslt CaseAuthorizationCode}}\par }";
                oc.SaveChanges();

                var interpreter = new TemplateInterpreter(new TemplateInterpreter.UIParameters { UseContextObjects = true });
                using (var textControl = new PrmServerTextControl())
                {
                    textControl.Create();
                    interpreter.Interpret(template, patientCase.PatientCaseUid, textControl, new RPNOptions(), oc);

                    TXBarcodeControl barcode = Assert.Single(textControl.Barcodes).Barcode;
                    Assert.Equal(BarcodeType.QRCode, barcode.BarcodeType);
                    Assert.Equal("https://portal.example/case/AUTH-7", barcode.Text);
                }
            }
        }
    }
}
