using System.Xml.Linq;

namespace FrameworkBO.Util.DataFormatters.ContentSourceDtos
{
    public class NumericUpDownDto : IFormattingModelDto
    {
        public string name { get; set; }
        public int value { get; set; }

        public override string ToString()
        {
            return ToXElement().ToString();
        }

        /// <summary>
        /// Creates a numericUpDown element that can be printed and added to form
        /// </summary>
        public XElement ToXElement()
        {
            // The value is an int, so it is written without a decimal part.
            XElement xNumericUpDown = new XElement("NumericUpDown");

            xNumericUpDown.SetAttributeValue("Name", name ?? "");
            xNumericUpDown.SetAttributeValue("Value", value);

            return xNumericUpDown;
        }
    }
}
