/*
 * Holds one diagnosis grouping for a summary: an id, a name, a plan string, and lists of concerns,
 * goals, care plans and interventions. Under XmlSerializer every list item is written as a Value
 * element, and the care-plan list is given its own element name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters.FormatterDtos.CareplanSummary
{
    public class CareplanSummary_DiagnosisGroupingDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }

        [XmlArrayItem("Value")]
        public List<string> ConcernList { get; set; }

        [XmlArrayItem("Value")]
        public List<string> GoalList { get; set; }

        [XmlArray("Careplan Name")]
        [XmlArrayItem("Value")]
        public List<string> Careplan { get; set; }

        [XmlArrayItem("Value")]
        public List<string> Intervention { get; set; }

        public string Plan { get; set; }
    }
}
