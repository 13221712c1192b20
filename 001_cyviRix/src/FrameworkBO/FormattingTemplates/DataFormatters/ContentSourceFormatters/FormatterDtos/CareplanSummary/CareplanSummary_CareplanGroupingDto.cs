/*
 * Holds one care-plan grouping for a summary: a name, a plan string, and lists of concerns, goals,
 * diagnoses and interventions. Under XmlSerializer each list item is written as a Value element
 * inside an element named after its list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters.FormatterDtos.CareplanSummary
{
    public class CareplanSummary_CareplanGroupingDto
    {
        public string Name { get; set; }

        [XmlArrayItem("Value")]
        public List<string> Concern { get; set; }

        [XmlArrayItem("Value")]
        public List<string> Goal { get; set; }

        [XmlArrayItem("Value")]
        public List<string> Diagnosis { get; set; }

        [XmlArrayItem("Value")]
        public List<string> Intervention { get; set; }

        public string Plan { get; set; }
    }
}
