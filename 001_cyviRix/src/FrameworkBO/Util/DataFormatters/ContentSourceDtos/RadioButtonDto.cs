/*
 * Represents one radio button. Its XML form carries name, checked state and label, while its
 * ToString gives display text for a selected button rather than XML markup.
 */
using FrameworkBO.Util.DataFormatters.ContentSourceUtils;
using System.Xml.Linq;

namespace FrameworkBO.Util.DataFormatters.ContentSourceDtos
{
    public class RadioButtonDto : IFormattingModelDto
    {
        public string name { get; set; }
        public bool value { get; set; }

        // value from the data source. We use this to
        // override whatever is typed in the field.
        public string columnValue { get; set; }
        public string label { get; set; }

        public override string ToString()
        {
            return GetColumnValueOrLabel();
        }

        public XElement ToXElement()
        {
            XElement xRadioButton = new XElement(ControlTypes.RadioButton);

            xRadioButton.SetAttributeValue(FieldConstants.Name, name ?? "");
            xRadioButton.SetAttributeValue(FieldConstants.Value, value);
            // columnValue is not written to the element.
            xRadioButton.SetAttributeValue(FieldConstants.Label, label ?? "");

            return xRadioButton;
        }

        /// <summary>
        /// An unchecked button gives empty text. A checked one prefers columnValue over label, so
        /// "Yes" with label "Y" returns "Yes", and an empty columnValue falls back to the label.
        /// </summary>
        public string GetColumnValueOrLabel()
        {
            if (!value)
            {
                return string.Empty;
            }

            if(!string.IsNullOrEmpty(columnValue))
            {
                return columnValue;
            }

            return label;
        }

        public string GetLabelIfChecked()
        {
            if (!value)
            {
                return string.Empty;
            }

            return label;
        }
    }
}
