/*
 * Writes observation data inside one wrapper element in two shapes. The first is a "List" with one
 * Item per row reading "Key: Value, Key: Value". The second is a "Table" whose headers come from
 * the Column elements of the observations XML and whose rows hold one Column cell per value. Both
 * shapes read the same row data, so their row counts match.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;
using cyviRix.Framework.Xml;

namespace cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters
{
    public class ResultsTrackingFormatter : ContentSourceFormatterBase
    {
        private const string Item = "Item";
        private const string Header = "Header";
        private const string Column = "Column";

        public ResultsTrackingFormatter(FormatterInfoDto formatterInfoDto) : base(formatterInfoDto) { }

        public void FormatObservations(string fieldName, XElement observations, List<List<KeyValuePair<string, string>>> table)
        {
            _writer.WriteStartElement( _prefix + fieldName);
            FormatObservationList(table);
            FormatObservationTable(observations, table);
            _writer.WriteEndElement();
        }

        private void FormatObservationList(List<List<KeyValuePair<string, string>>> table)
        {
            _writer.WriteStartElement("List");
            foreach (var obsDataList in table)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var kp in obsDataList)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    // Pairs are joined in row order, comma-separated, with the key before each
                    // value.
                    sb.Append(kp.Key).Append(": ").Append(kp.Value);
                }
                FormatElement(Item, sb.ToString(), false, false, true);
            }
            _writer.WriteEndElement();
        }

        private void FormatObservationTable(XElement observations, List<List<KeyValuePair<string, string>>> table)
        {
            _writer.WriteStartElement("Table");
            _writer.WriteAttributeString("Single", true.ToString());
            // Only direct Column children of observations become headers; a header with no width
            // attribute gets 1440.
            foreach (XElement element in observations.Elements(Column))
            {
                _writer.WriteStartElement(Header);
                _writer.WriteAttributeString(tableName, XUtil.GetAttributeValue(element, "name"));
                _writer.WriteAttributeString(tableWidth, XUtil.GetAttributeValue(element, "width", "1440"));
                _writer.WriteEndElement();
            }
            foreach (var dataRow in table)
            {
                _writer.WriteStartElement("Row");
                foreach (var kp in dataRow)
                {
                    // Table cells carry only the values; the keys appear only in the List form
                    // above.
                    FormatElement(Column, kp.Value, false, false, true);
                }
                _writer.WriteEndElement();
            }
            _writer.WriteEndElement();
        }
    }
}
