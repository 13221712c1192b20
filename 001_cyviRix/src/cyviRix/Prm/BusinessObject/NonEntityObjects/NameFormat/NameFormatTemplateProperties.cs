using System.Collections.Generic;
using System.Xml.Serialization;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.NameFormat
{
    /// <summary>
    /// The template of a name format (ListNameFormat.TemplateProperties): the parts of a name, in order,
    /// joined by the separator. A part is a property path of the named object ("Person.LastName"), a
    /// time stamp ("Now" with a format) or literal text.
    /// </summary>
    [XmlRoot("NameFormatTemplateProperties")]
    public class NameFormatTemplateProperties
    {
        [XmlAttribute] public string Separator { get; set; } = "_";
        [XmlArray("Parts"), XmlArrayItem("Part")] public List<NameFormatTemplatePart> Parts { get; set; } = new List<NameFormatTemplatePart>();
    }

    /// <summary>One part of a name format template.</summary>
    public class NameFormatTemplatePart
    {
        /// <summary>Property path of the named object, or "Now" for the current time.</summary>
        [XmlAttribute] public string Property { get; set; }
        /// <summary>Format of a date or number value.</summary>
        [XmlAttribute] public string Format { get; set; }
        /// <summary>Literal text, used when no property is given.</summary>
        [XmlAttribute] public string Text { get; set; }
    }
}
