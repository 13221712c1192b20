/*
 * Reads a group box's XmlNode, converted to LINQ to XML, into a RadioButtonDto describing its
 * checked choice from the Checked, Value and Label attributes.
 */
using FrameworkBO.Util.DataFormatters.ContentSourceDtos;
using FrameworkBO.Util.DataFormatters.ContentSourceUtils;
using cyviRix.Framework.Xml;
using System.Xml;
using System.Xml.Linq;

namespace FrameworkBO.Util.DataFormatters.ContentSourceMappers
{
    public class RadioButtonMapper
    {
        /// <summary>
        /// Returns a RadioButtonDto from a GroupBox that contains a checked radio button
        /// </summary>
        public static RadioButtonDto MapForGroupBox(XmlNode xmlNode)
        {
            XElement xelement = XElementObjectSerializer.ToXElement(xmlNode);

            RadioButtonDto radioButtonDto = new RadioButtonDto();

            radioButtonDto.name = xelement.Name.ToString();
            radioButtonDto.name = ContentSourceUtil.GetAttribute(xelement, "Checked");
            // The button counts as selected only when the Checked attribute text is non-empty.
            // That text is kept as the name, and Value becomes the overriding columnValue.
            radioButtonDto.value = !string.IsNullOrEmpty(radioButtonDto.name);
            radioButtonDto.columnValue = ContentSourceUtil.GetAttribute(xelement, "Value");
            radioButtonDto.label = ContentSourceUtil.GetAttribute(xelement, "Label");

            return radioButtonDto;
        }
    }
}
