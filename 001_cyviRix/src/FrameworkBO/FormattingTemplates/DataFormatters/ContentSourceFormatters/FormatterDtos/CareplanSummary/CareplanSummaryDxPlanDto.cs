/*
 * Carries a text value together with two grouping identifiers as plain settable properties.
 */
using System;
using System.Xml.Serialization;

namespace FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters.FormatterDtos.CareplanSummary
{
    public class CareplanSummaryDxPlanDto
    {
        public string Text { get; set; }
        public Guid GroupingId { get; set; }
        public Guid PPDHGroupingId { get; set; }
    }
}
