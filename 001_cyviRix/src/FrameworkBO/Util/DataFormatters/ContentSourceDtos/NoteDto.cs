/*
 * Holds a named free-text note with its label and writes it as a Note XML element. ToString
 * returns that element's markup, while ControlProcedureUnitsDto reads value for its bracketed
 * summary text.
 */
using System.Xml.Linq;

namespace FrameworkBO.Util.DataFormatters.ContentSourceDtos
{
    public class NoteDto : IFormattingModelDto
    {
        public string name { get; set; }
        public string value { get; set; }
        public string label { get; set; }

        public override string ToString()
        {
            return ToXElement().ToString();
        }

        public XElement ToXElement()
        {
            XElement xNote = new XElement("Note");

            xNote.SetAttributeValue("Name", name ?? "");
            xNote.SetAttributeValue("Value", value ?? "");
            xNote.SetAttributeValue("Label", label ?? "");

            return xNote;
        }
    }
}
