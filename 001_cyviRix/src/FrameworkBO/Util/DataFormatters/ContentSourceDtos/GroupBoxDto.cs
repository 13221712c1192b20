/*
 * Holds a named group of child controls and turns it into either an XML element holding each
 * child's element or a readable summary of what is selected. ToString uses displayType to choose
 * the child kind: for checkboxes it lists every checked label, and for radio buttons it shows the
 * first selected one. The textOnly flag drops the selection marker that otherwise follows each
 * item.
 */
using FrameworkBO.Util.DataFormatters.ContentSourceUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static FrameworkBO.Util.DataFormatters.ContentSourceDtos.GroupBoxDto;

namespace FrameworkBO.Util.DataFormatters.ContentSourceDtos
{
    public class GroupBoxDto : IFormattingModelDto
    {
        public DisplayType displayType { get; set; }
        public string name { get; set; }
        public List<IFormattingModelDto> children { get; set; }
        public bool textOnly { get; set; }

        public override string ToString()
        {
            Type type = GetControlToPrint();
            if (!typeof(IFormattingModelDto).IsAssignableFrom(type))
            {
                return string.Empty;
            }

            if (type == typeof(CheckBoxDto))
            {
                return CreateTextForCheckbox();
            }

            if (type == typeof(RadioButtonDto))
            {
                return CreateTextForRadioButton();
            }

            return string.Empty;
        }

        public XElement ToXElement()
        {
            XElement xGroupBox = new XElement(ControlTypes.PrmGroupBox);
            xGroupBox.SetAttributeValue(FieldConstants.Name, name ?? "");
            if (children != null)
            {
                // Null children are skipped; the rest keep their list order.
                xGroupBox.Add(children.Where(c => c != null).Select(c => c.ToXElement()));
            }
            return xGroupBox;
        }

        /// <summary>
        /// Determines if GroupBox has a RadioButtonDto or CheckBoxDto as its children
        /// </summary>
        private Type GetControlToPrint()
        {
            // Any displayType other than CheckBox, including an unset 0, is treated as radio
            // buttons.
            if (displayType == DisplayType.CheckBox)
            {
                return typeof(CheckBoxDto);
            }
            else
            {
                return typeof(RadioButtonDto);
            }
        }

        private string CreateTextForCheckbox()
        {
            // Children of other types are ignored, and unchecked or blank-labelled boxes are
            // dropped. The rest are sorted by label, so checked "B" and "A" give "A x, B x", where
            // x is SpecialCharacters.SelectedCheckbox, or "A, B" with textOnly.
            var listOfCheckboxes = children
                .OfType<CheckBoxDto>()
                .Where(cb => { return !string.IsNullOrEmpty(cb.GetLabelIfChecked()); })
                .OrderBy(cb => cb.label)
                .ToList();

            var result = string.Join(", ",
                textOnly  ?  listOfCheckboxes.Select(x => x.label)
                          :  listOfCheckboxes.Select(x => x.label + " " + SpecialCharacters.SelectedCheckbox));

            return result;
        }

        private string CreateTextForRadioButton()
        {
            // Only the first checked radio button is used. Its ToString gives the column value if
            // present, otherwise the label.
            var selectedRadioButton = children
                .OfType<RadioButtonDto>()
                .FirstOrDefault(trb => { return trb.value; });

            if (selectedRadioButton == null)
            {
                return string.Empty;
            }

            return textOnly ? selectedRadioButton.ToString() : string.Format("{0} {1}", selectedRadioButton, SpecialCharacters.SelectedRadioButton);
        }

        public enum DisplayType
        {
            RadioButton = 1,
            CheckBox = 2
        }
    }
}
