/*
 * Reads the field's format XML for a text-only flag and a print filter, then collects the group's
 * check-box children that pass the filter. It returns a check-box group if any boxes remain.
 * Otherwise it hands the node to RadioButtonMapper and returns a radio group.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using FrameworkBO.Util.DataFormatters.ContentSourceDtos;
using FrameworkBO.Util.DataFormatters.ContentSourceUtils;

namespace FrameworkBO.Util.DataFormatters.ContentSourceMappers
{
    /// <summary>
    /// Maps a group box's recorded node to a GroupBoxDto: a check-box group when it holds check boxes (each child one
    /// CheckBoxDto), else a radio group (the group's checked option).
    /// </summary>
    public class GroupBoxMapper
    {
        public GroupBoxDto Map(XmlInformationDto xmlInformation)
        {
            XmlNode groupBox = xmlInformation.userDataNode;
            if (groupBox == null)
            {
                // No recorded node means no DTO, so callers must handle null.
                return null;
            }

            XElement format = GetFormat(xmlInformation.field);
            bool textOnly = format != null && ContentSourceUtil.GetAttribute(format, FieldConstants.TextOnly).ToLower() == true.ToString().ToLower();
            string controlsToPrint = format != null ? ContentSourceUtil.GetAttribute(format, FieldConstants.ControlsToPrint) : string.Empty;
            // ControlsToPrint is a comma list; entries are trimmed and blanks dropped, so "a, b,,"
            // gives a and b. An empty list prints every check box.
            var printed = controlsToPrint.Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToList();

            // The filter compares the element's qualified Name, case-sensitively. A missing Value
            // attribute reads as empty, so that box maps to unchecked.
            var checkBoxes = groupBox.ChildNodes.OfType<XmlElement>()
                .Where(child => child.IsControlType(ControlTypes.PrmCheckBox) || child.IsControlType(ControlTypes.CheckBox))
                .Where(child => printed.Count == 0 || printed.Contains(child.Name))
                .Select(child => (IFormattingModelDto)new CheckBoxDto
                {
                    name = child.Name,
                    value = child.GetAttribute(FieldConstants.Value).ToLower() == true.ToString().ToLower(),
                    label = child.GetAttribute(FieldConstants.Label),
                })
                .ToList();

            // If the print filter excludes every check box the list is empty, and the group is
            // mapped as a radio group instead.
            if (checkBoxes.Count > 0)
            {
                return new GroupBoxDto { name = groupBox.Name, displayType = GroupBoxDto.DisplayType.CheckBox, textOnly = textOnly, children = checkBoxes };
            }

            return new GroupBoxDto
            {
                name = groupBox.Name,
                displayType = GroupBoxDto.DisplayType.RadioButton,
                textOnly = textOnly,
                children = new List<IFormattingModelDto> { RadioButtonMapper.MapForGroupBox(groupBox) },
            };
        }

        /// <summary>
        /// Skips any text before the first '&lt;' in the field's inner XML and parses the rest. No
        /// field, or no '&lt;', yields null. More than one root element makes XElement.Parse throw.
        /// </summary>
        private static XElement GetFormat(XmlNode field)
        {
            int index = field == null ? -1 : field.InnerXml.IndexOf('<');
            return index < 0 ? null : XElement.Parse(field.InnerXml.Substring(index));
        }
    }
}
