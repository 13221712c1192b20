/*
 * Builds a procedure-units DTO in one pass. It parses the saved XML, sets the unit kind from the
 * form design, then walks the control's direct children and fills one sub-DTO for each recognised
 * kind. Each call returns a new DTO. Children of other kinds are ignored.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using FrameworkBO.Util.DataFormatters.ContentSourceDtos;
using FrameworkBO.Util.DataFormatters.ContentSourceUtils;

namespace FrameworkBO.Util.DataFormatters.ContentSourceMappers
{
    /// <summary>
    /// Maps a procedure-units control's recorded XML (its find-text, unit-count, note and check-box children) to a
    /// ControlProcedureUnitsDto; the unit word comes from the control's design ("Units" property).
    /// </summary>
    public static class ControlProcedureUnitsMapper
    {
        public static ControlProcedureUnitsDto Map(string userDataXml, string name, XmlElement formData)
        {
            // XElement.Parse throws on malformed or null XML, so bad saved data surfaces as an
            // exception, not as an empty DTO.
            XElement control = XElement.Parse(userDataXml);
            var dto = new ControlProcedureUnitsDto { name = name, unitType = ControlProcedureUnitsDto.UnitTypes.Units };

            ControlProcedureUnitsDto.UnitTypes unitType;
            // With no form data the string is empty, TryParse fails and unitType stays Units.
            // Matching ignores case, and a numeric string also parses as an enum value.
            string units = formData != null ? ContentSourceUtil.GetPropertyValueByName(formData, "Units") : string.Empty;
            if (Enum.TryParse(units, true, out unitType))
            {
                dto.unitType = unitType;
            }

            foreach (XElement child in control.Elements())
            {
                string type = ContentSourceUtil.GetAttribute(child, FieldConstants.ControlType);
                // The ControlType attribute wins, with the element name as fallback. The checks
                // below use case-sensitive Contains in order, so "FindTextBox" becomes a find-text
                // control. A later child of the same kind replaces an earlier one.
                string kind = string.IsNullOrEmpty(type) ? child.Name.LocalName : type;
                string value = ContentSourceUtil.GetAttribute(child, FieldConstants.Value);
                if (kind.Contains("FindText"))
                {
                    Guid guid;
                    // An unparsable or absent Guid leaves Guid.Empty.
                    Guid.TryParse(ContentSourceUtil.GetAttribute(child, "Guid"), out guid);
                    dto.FindTextControlDto = new FindTextControlDto { name = child.Name.LocalName, value = value, guid = guid, label = ContentSourceUtil.GetAttribute(child, FieldConstants.Label) };
                }
                else if (kind.Contains("NumericUpDown"))
                {
                    decimal count;
                    // The value is parsed as a decimal and then cast. Fractions are dropped toward
                    // zero ("2.7" gives 2), and unparsable text gives 0. A value beyond int range
                    // throws OverflowException on the cast.
                    dto.NumericUpDownDto = new NumericUpDownDto { name = child.Name.LocalName, value = decimal.TryParse(value, out count) ? (int)count : 0 };
                }
                else if (kind.Contains("Note") || kind.Contains("TextBox"))
                {
                    dto.NoteDto = new NoteDto { name = child.Name.LocalName, value = value, label = ContentSourceUtil.GetAttribute(child, FieldConstants.Label) };
                }
                else if (kind.Contains("CheckBox"))
                {
                    // Only a case-insensitive "true" checks the box; "1" or "yes" read as false.
                    dto.CheckboxDto = new CheckBoxDto { name = child.Name.LocalName, value = value.ToLower() == true.ToString().ToLower(), label = ContentSourceUtil.GetAttribute(child, FieldConstants.Label) };
                }
            }
            return dto;
        }
    }
}
