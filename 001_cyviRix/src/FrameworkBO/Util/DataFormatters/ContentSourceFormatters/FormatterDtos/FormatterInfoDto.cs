/*
 * Bundles a prefix string with an XmlTextWriter into one object to pass around.
 */
using System.Xml;

namespace FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos
{
    public class FormatterInfoDto
    {
        public string prefix { get; set; }
        public XmlTextWriter writer { get; set; }
    }
}
