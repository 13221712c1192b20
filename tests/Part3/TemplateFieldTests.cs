using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;
using Xunit;

namespace FrameworkBO.Tests.Part3
{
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
    }
}
