using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Neo.Core;

namespace FrameworkBO.Util.DataFormatters
{
    public partial class VisitContentSource
    {
        // Notes carry addenda and deletions as " (Addendum By 'name' date) " / " (Deleted By 'name' date) " runs
        // (FormatAddendumStrangeness writes the first); AddendumNotes keeps them as <Appended>, <Addendum> and <Deleted>
        // elements with Name and Date attributes.
        private static readonly Regex addendumInNotes = new Regex(@"\s*\((?:Addendum|Appended)(?: By '[^']*')?[^()]*\)\s*");
        private static readonly Regex deleteInNotes = new Regex(@"\s*\(Deleted(?: By '[^']*')?[^()]*\)\s*");

        private string StripAddendumString(string notes) { return addendumInNotes.Replace(notes ?? string.Empty, " ").Trim(); }
        private string ExtractAddendumString(string notes) { return string.Join(" ", addendumInNotes.Matches(notes ?? string.Empty).Cast<Match>().Select(m => m.Value.Trim())); }
        private string StripDeleteString(string notes) { return deleteInNotes.Replace(notes ?? string.Empty, " ").Trim(); }
        private string ExtractDeleteString(string notes) { return string.Join(" ", deleteInNotes.Matches(notes ?? string.Empty).Cast<Match>().Select(m => m.Value.Trim())); }

        /// <summary>
        /// "(Deleted By 'name' date)" from the item's AddendumNotes; empty when it records no deletion.
        /// </summary>
        private string ExtractAddendumDeletedText(IEntityObject eo)
        {
            XmlNode deleted = AddendumNotesOf(eo)?.SelectSingleNode("Deleted");
            return deleted == null ? string.Empty : "(Deleted By " + WhoAndWhen(deleted) + ")";
        }

        /// <summary>
        /// Each addendum the item's AddendumNotes records, as its text followed by " (Addendum By 'name' date)", one per line.
        /// </summary>
        private string ExtractAddendumNotesHistoryText(IEntityObject eo)
        {
            XmlNode notes = AddendumNotesOf(eo);
            var history = new StringBuilder();
            if (notes != null)
            {
                foreach (XmlNode addendum in notes.SelectNodes("Addendum"))
                {
                    string text = addendum.InnerText.Trim();
                    history.Append(text.Length > 0 ? text + " " : string.Empty).Append("(Addendum By ").Append(WhoAndWhen(addendum)).Append(")").Append(newlineInXml);
                }
            }
            return history.ToString();
        }

        private XmlNode AddendumNotesOf(IEntityObject eo)
        {
            if (eo.IsDBNullValue("AddendumNotes") || eo.GetProperty("AddendumNotes").ToString().Length == 0)
            {
                return null;
            }
            XmlDocument doc = new XmlDocument();
            XmlNode parent = doc.CreateNode(XmlNodeType.Element, "AddendumNotes", null);
            parent.InnerXml = TranslateXmlSpecialCharacters(eo.GetProperty("AddendumNotes").ToString());
            return parent;
        }

        private string WhoAndWhen(XmlNode node)
        {
            XmlAttribute name = node.Attributes[_fieldName], date = node.Attributes["Date"];
            return (name != null ? "'" + name.Value + "' " : string.Empty) + (date != null ? date.Value : string.Empty);
        }
    }
}
