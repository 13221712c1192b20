using System.Collections.Generic;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;

namespace cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters
{
    /// <summary>
    /// Writes the controls of a custom (designer) form's recorded data: one prefixed element per control.
    /// </summary>
    public class CustomVisitFormatter : ContentSourceFormatterBase
    {
        public CustomVisitFormatter(FormatterInfoDto formatterInfoDto) : base(formatterInfoDto)
        {
        }

        /// <summary>
        /// One option of a radio group: its text when it is the checked one, else empty; a Checked attribute says which,
        /// so an unchecked option is written too.
        /// </summary>
        public void FormatRadioButton(string name, bool isChecked, string text, List<KeyValuePair<string, string>> attributes)
        {
            FormatControl(name, isChecked, isChecked ? text : string.Empty, attributes);
        }

        protected void FormatControl(string name, bool isChecked, string text, List<KeyValuePair<string, string>> attributes)
        {
            var allAttributes = new List<KeyValuePair<string, string>>(attributes ?? new List<KeyValuePair<string, string>>());
            allAttributes.Add(new KeyValuePair<string, string>("Checked", isChecked.ToString()));
            FormatElement(MakeValidXMLName(name), text, allAttributes);
        }
    }
}
