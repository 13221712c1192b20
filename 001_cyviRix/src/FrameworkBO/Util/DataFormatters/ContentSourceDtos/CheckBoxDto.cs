/*
 * Represents a checkbox's name, checked state and label, and writes them as an XML element whose
 * markup is also what ToString returns. GroupBoxDto uses GetLabelIfChecked to list checked boxes.
 */
using FrameworkBO.Util.DataFormatters.ContentSourceUtils;
using System.Xml.Linq;

namespace FrameworkBO.Util.DataFormatters.ContentSourceDtos
{
    public class CheckBoxDto : IFormattingModelDto
    {
        public string name { get; set; }
        public bool value { get; set; }
        public string label { get; set; }

        public override string ToString()
        {
            return ToXElement().ToString();
        }

        /// <summary>
        /// Creates CheckBox element for the form.
        /// </summary>
        public XElement ToXElement()
        {
            XElement xCheckBox = new XElement(ControlTypes.CheckBox);

            // SetAttributeValue removes an attribute when given null, so null strings become empty
            // strings and every attribute is always written. The bool is written as "true" or
            // "false".
            xCheckBox.SetAttributeValue(FieldConstants.Name, name ?? "");
            xCheckBox.SetAttributeValue(FieldConstants.Value, value);
            xCheckBox.SetAttributeValue(FieldConstants.Label, label ?? "");

            return xCheckBox;
        }

        public string GetLabelIfChecked()
        {
            if (!value) { return string.Empty; }

            return label;
        }
    }
}
