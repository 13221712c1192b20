/*
 * Extracts the display value of a custom patient form control stored as an XML node. A node whose
 * ControlType attribute is MobileFindDiagnosis becomes a code-and-description string, and any
 * other node returns its Value attribute. A node without attributes gives an empty string, while a
 * missing Value attribute gives null.
 */
using System.Xml;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;

namespace cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters
{
    public class CustomPatientFormatter : ContentSourceFormatterBase
    {
        public CustomPatientFormatter(FormatterInfoDto formatterInfoDto) : base(formatterInfoDto) { }

        public string GetControlXmlValue(XmlNode fieldValue)
        {
            if (fieldValue?.Attributes == null)
            {
                return string.Empty;
            }

            var controlTypeAttribute = fieldValue.Attributes["ControlType"]?.Value;
            if (controlTypeAttribute == "MobileFindDiagnosis")
            {
                return GetMobileFindDiagnosisValue(fieldValue);
            }
            else
            {
                return fieldValue.Attributes["Value"]?.Value;
            }
        }

        private string GetMobileFindDiagnosisValue(XmlNode fieldValue)
        {
            if (fieldValue?.Attributes == null)
            {
                return string.Empty;
            }

            var code09 = fieldValue.Attributes["Code09"]?.Value;
            var code10 = fieldValue.Attributes["Code10"]?.Value;
            var description = fieldValue.Attributes["Description"]?.Value;

            // Code10 is used when it is non-empty and Code09 otherwise. Example: Code10 "A1" with
            // Description "Desc" gives "(A1) Desc". With no code at all, only the description is
            // returned, which may be null.
            var code = string.IsNullOrEmpty(code10) ? code09 : code10;

            if (string.IsNullOrEmpty(code))
            {
                return description;
            }
            else
            {
                return "(" + code + ") " + description;
            }
        }
    }
}
