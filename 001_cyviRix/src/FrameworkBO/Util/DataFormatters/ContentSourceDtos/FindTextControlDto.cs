/*
 * Holds the state of a lookup field (displayed value, tag, foreign key index, lookup table id,
 * external id and label). It writes them as one XML element with an attribute per property, and
 * ToString returns that element's markup.
 */
using System;
using System.Xml.Linq;

namespace FrameworkBO.Util.DataFormatters.ContentSourceDtos
{
    public class FindTextControlDto : IFormattingModelDto
    {
        public string name { get; set; }
        public Guid guid { get; set; }
        public string value { get; set; }
        public string tag { get; set; }
        public int foreignKeyIndex { get; set; }
        public Guid findTableUid { get; set; }
        public string externalId { get; set; }
        public string label { get; set; }

        public override string ToString()
        {
            return ToXElement().ToString();
        }

        public XElement ToXElement()
        {
            XElement xFindTextControl = new XElement("FindTextControl");

            // Null strings are replaced with empty ones because SetAttributeValue drops an
            // attribute set to null, so all eight attributes are always written. The Guids are
            // written in their standard hyphenated form.
            xFindTextControl.SetAttributeValue("Name", name ?? "");
            xFindTextControl.SetAttributeValue("Guid", guid.ToString());
            xFindTextControl.SetAttributeValue("Value", value ?? "");
            xFindTextControl.SetAttributeValue("Tag", tag ?? "");
            xFindTextControl.SetAttributeValue("ForeignKeyIndex", foreignKeyIndex);
            xFindTextControl.SetAttributeValue("FindTableUid", findTableUid.ToString());
            xFindTextControl.SetAttributeValue("ExternalId", externalId ?? "");
            xFindTextControl.SetAttributeValue("Label", label ?? "");

            return xFindTextControl;
        }
    }
}
