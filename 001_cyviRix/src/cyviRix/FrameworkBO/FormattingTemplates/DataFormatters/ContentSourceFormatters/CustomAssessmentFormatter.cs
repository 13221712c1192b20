using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;

namespace cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters
{
    /// <summary>
    /// Writes the controls of a visit's assessment form and picks the forms a document is generated from.
    /// </summary>
    public class CustomAssessmentFormatter : CustomVisitFormatter
    {
        public CustomAssessmentFormatter(FormatterInfoDto formatterInfoDto) : base(formatterInfoDto)
        {
        }

        /// <summary>A check box: its label when checked, else empty, with a Checked attribute.</summary>
        public void FormatCheckbox(string name, bool isChecked, string label, List<KeyValuePair<string, string>> attributes)
        {
            FormatControl(name, isChecked, isChecked ? label : string.Empty, attributes);
        }

        /// <summary>
        /// The visit assessment forms (in the given order) to generate: all of them when no assessment form is asked for,
        /// else those made from that form.
        /// </summary>
        public IEnumerable<Guid> FilterAssessmentsToGenerate(Guid assessmentFormUid, List<(Guid VisitAssessmentFormUid, Guid AssessmentFormUid)> visitAssessmentForms)
        {
            return visitAssessmentForms
                .Where(pair => assessmentFormUid == Guid.Empty || pair.AssessmentFormUid == assessmentFormUid)
                .Select(pair => pair.VisitAssessmentFormUid);
        }
    }
}
