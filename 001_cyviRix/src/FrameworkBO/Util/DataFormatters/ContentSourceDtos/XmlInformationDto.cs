/*
 * Carries related System.Xml document, node and element references together so they can be passed
 * as one object.
 */
using System.Xml;

namespace FrameworkBO.Util.DataFormatters.ContentSourceDtos
{
    public class XmlInformationDto
    {
        public XmlNode userDataNode { get; set; }
        public XmlDocument userData { get; set; }
        public XmlNode field { get; set; }
        public XmlElement formData { get; set; }
    }
}
