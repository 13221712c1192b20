/*
 * Writes content as XML through a shared XmlTextWriter, prefixing element names with a configured
 * prefix when asked. Derived formatters call the protected helpers to emit single elements,
 * elements with attributes, lists, tables and date nodes. Each helper opens and closes its own
 * elements, so the caller must already have the writer positioned inside an open parent element.
 * Inline markup such as bold or strikethrough is built as plain text and goes through WriteString,
 * which escapes it. Dates expand into one child element per DateNodeType, each formatted with the
 * pattern that GetDateTypeFormat picks for it.
 */
using FrameworkBO.Util.DataFormatters.ContentSourceDtos.TableDtos;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace FrameworkBO.Util.DataFormatters.ContentSourceFormatters
{
    public abstract class ContentSourceFormatterBase
    {
        /// <summary>
        /// Group width used by FormatFirstColumnDataType: each run of columns after the first five
        /// is prefixed with a copy of the first column.
        /// </summary>
        public readonly int numberOfColumnsShown = 5;

        /// <summary>
        /// The prefix and writer are copied once, so every helper writes to the same writer;
        /// formatterInfoDto must not be null.
        /// </summary>
        protected ContentSourceFormatterBase(FormatterInfoDto formatterInfoDto)
        {
            _prefix = formatterInfoDto.prefix;
            _writer = formatterInfoDto.writer;
        }

        /// <summary>
        /// FormatAll* helpers walk these values in declaration order and use each name, via
        /// ToString, as an element name, so renaming or reordering a member changes the output XML.
        /// </summary>
        public enum DateNodeType
        {
            Text,         // July 25, 2019
            MonthDayYear,       // 07/25/2019
            DayMonthYear,       // 25/07/2019
            MonthDayYearTime,       // 07/25/2019 02:25 PM
            DayOfWeekMonthDayYear,  // Monday, 07/25/2019
        }

        public static readonly String DynamicId = "DynamicId";
        public static readonly String AdditionalAttributes = "AdditionalAttributes";
        public static readonly String Name = "Name";
        public static readonly String Field = "Field";

        /// <summary>
        /// newlineInXml is appended after every item by NewLineSeparatedList and used as the
        /// separator between grouped dates.
        /// </summary>
        public const String tableSeparator = "<tab/>";
        public const String newlineInXml = "<newline/>";

        /// <summary>
        /// These patterns are applied with DateTime.ToString, so month and day names, the AM/PM
        /// designator and the '/' date separator all come from the current culture.
        /// </summary>
        protected const String dateFormatNumbers = "MM/dd/yyyy";    // 12/25/2015
        protected const String dateFormatNumbersTime = "MM/dd/yyyy hh:mm tt";    // 12/25/2015 02:25 PM
        protected const String dateFormatMdy = "MMMM dd, yyyy";     // December 25, 2015
        protected const String dateFormatdMy = "dd/MM/yyyy";        // 25/12/2015
        protected const String dateFormatdMdy = "dddd, MM/dd/yyyy";  // Monday, 11/30/2015

        protected const String bold = "Bold";
        protected const String underline = "Underline";
        protected const String italic = "Italic";
        protected const String strikeout = "Strikeout";

        /// <summary>
        /// These tags are plain strings; once passed through WriteString they appear escaped in the
        /// output text rather than as real child elements.
        /// </summary>
        protected const String boldStart = "<bold>";
        protected const String boldEnd = "</bold>";
        protected const String underlineStart = "<underline>";
        protected const String underlineEnd = "</underline>";
        protected const String italicStart = "<italic>";
        protected const String italicEnd = "</italic>";
        protected const String strikeThruStart = "<strikethru>";
        protected const String strikeThruEnd = "</strikethru>";

        protected const String tabSpace = "    ";

        protected const String tableName = "Name";
        protected const String tableWidth = "Width";

        protected const String defaulTableWidthValue = "1000";
        protected string _prefix;

        /// <summary>
        /// Shared by every Format method; writes go straight into whatever element is open at the
        /// time of the call.
        /// </summary>
        protected XmlTextWriter _writer;

        public static List<string> GetEnumDisplayNames<T>() where T : Enum
        {
            // Values come back in Enum.GetValues order, which is sorted by underlying value, each
            // using its Display Name when present and the member name otherwise.
            return ((T[])Enum.GetValues(typeof(T)))
                .Cast<T>()
                .Select(value =>
                {
                    var attribute = typeof(T).GetField(value.ToString())?.GetCustomAttribute<DisplayAttribute>();
                    return attribute?.Name ?? value.ToString();
                })
                .ToList();
        }

        //  Retrieves the name associated with a specific enum value based on its Display attribute. 
        //  If no name is defined, it falls back to the enum value's string representation.
        public static string GetEnumDisplayName<T>(T enumValue) where T : Enum
        {
            // A value with no matching field, such as an undefined number, makes GetField return
            // null, so the ToString text is returned instead.
            var attribute = enumValue.GetType().GetField(enumValue.ToString())?.GetCustomAttribute<DisplayAttribute>();
            return attribute?.Name ?? enumValue.ToString();
        }

        public IEnumerable<TSource> DistinctBy<TSource, TKey>(IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // Keeps the first element seen for each key and preserves source order; evaluation is
            // lazy and the key set is rebuilt on every enumeration.
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
        protected string MakeValidXMLNameRemoveSpaces(string name)
        {
            // Spaces are removed before any other replacement, so "first name" becomes "firstname"
            // and then "Firstname"; a null name throws here.
            return MakeValidXMLName(name.Replace(" ", ""));
        }

        protected string MakeValidXMLName(string name)
        {
            StringBuilder newName = new StringBuilder(name);
            for (int i = 0; i < newName.Length; i++)
            {
                // Char.IsLetterOrDigit is Unicode-aware, so accented letters survive while
                // punctuation and spaces turn into underscores, e.g. "order-id 2" becomes
                // "order_id_2" and then "Order_id_2".
                if (!Char.IsLetterOrDigit(newName[i]))
                {
                    newName[i] = '_';
                }
            }
            return Capitalize(newName.ToString());
        }

        protected string Capitalize(string input)
        {
            // Strings of length 0 or 1 are returned unchanged, so a single lowercase letter stays
            // lowercase.
            if (input == null || input.Length < 2)
            {
                return input;
            }
            string firstLetter = input.Substring(0, 1);
            string remaingLetters = input.Substring(1, input.Length -1 );
            // ToUpper uses the current culture, and only the first character changes.
            return firstLetter.ToUpper() + remaingLetters;
        }

        /// <summary>
        /// The string list holds flat name/value pairs; see the List&lt;string&gt; overload of
        /// FormatElementWithAttributes.
        /// </summary>
        protected void FormatElement(string elementName, string elementValue, List<string> attributes)
        {
            FormatElementWithAttributes(elementName, elementValue, attributes, true);
        }
        protected void FormatElement(string elementName, string elementValue, List<KeyValuePair<string, string>> attributes)
        {
            FormatElementWithAttributes(elementName, elementValue, attributes, true);
        }

        protected void FormatElementNoPrefix(string elementName, string elementValue, List<KeyValuePair<string, string>> attributes)
        {
            FormatElementWithAttributes(elementName, elementValue, attributes, false);
        }

        /// <summary>
        /// Uses excludeIfNoValue's default of true, so a null or empty value writes nothing at all.
        /// </summary>
        protected void FormatElementNoPrefix(string elementName, string elementValue)
        {
            FormatElement(elementName, elementValue, false, false);
        }

        /// <summary>
        /// createElement is false, so the List element goes directly into the currently open
        /// element without a wrapper.
        /// </summary>
        protected void FormatElementList(IList items)
        {
            FormatElementList("", items, null, false);
        }

        protected void FormatElementIfNotNullOrEmpty(string elementName, string elementValue, bool encoded, bool includePrefix)
        {
            if (String.IsNullOrEmpty(elementValue))
                return;

            FormatElement(elementName, elementValue, encoded, includePrefix);
        }

        protected string FormatWithStrikethru(string input)
        {
            // A null or whitespace-only input gives an empty string; any other input is wrapped
            // untrimmed.
            if (!string.IsNullOrEmpty(input?.Trim()))
            {
                return strikeThruStart + input + strikeThruEnd;
            }

            return "";
        }

        protected void FormatElement(string elementName, string elementValue, bool encoded, bool includePrefix, bool excludeIfNoValue = true)
        {
            // With excludeIfNoValue false, an empty value still produces an empty element.
            if (excludeIfNoValue && String.IsNullOrEmpty(elementValue))
                return;

            if (includePrefix)
            {
                _writer.WriteStartElement(_prefix + elementName);
            }
            else
            {
                _writer.WriteStartElement(elementName);
            }

            if (encoded)
            {
                // The Encoded="true" attribute has to be written before WriteString, while the
                // start tag is still open.
                _writer.WriteAttributeString("Encoded", "true");
            }

            _writer.WriteString(elementValue);        // THIS STATEMENT ENCODES THE VALUE
            _writer.WriteEndElement();
        }

        private void FormatElementWithAttributes(string elementName, string elementValue, List<string> attributes, bool includePrefix)
        {
            // The element is skipped only when there are neither attributes nor a value, so an
            // attribute-only element is still written.
            if ((attributes == null || attributes.Count == 0) && (elementValue == null || elementValue.Length == 0))
                return;

            if (includePrefix)
            {
                _writer.WriteStartElement(_prefix + elementName);
            }
            else
            {
                _writer.WriteStartElement(elementName);
            }

            // Entries alternate between name and value: ["Type","X","Id","7"] writes Type="X"
            // Id="7". A trailing name with no value is dropped.
            bool nextAttributeIsName = true;
            string currentAttribute = "";
            if (attributes != null)
            {
                foreach (string attribute in attributes)
                {
                    if (nextAttributeIsName)
                    {
                        nextAttributeIsName = false;
                        currentAttribute = attribute;
                    }
                    else
                    {
                        nextAttributeIsName = true;
                        _writer.WriteAttributeString(currentAttribute, attribute);
                    }
                }
            }

            if (elementValue != null && elementValue.Length > 0)
            {
                _writer.WriteString(elementValue);
            }

            _writer.WriteEndElement();
        }

        protected void FormatElementWithAttributes(string elementName, string elementValue, List<KeyValuePair<string, string>> attributes, bool includePrefix)
        {
            if ((attributes == null || attributes.Count == 0) && String.IsNullOrEmpty(elementValue))
                return;

            // Apart from taking KeyValuePair attributes, this behaves like the overload above: it
            // is skipped only when there are no attributes and no value, and attributes are
            // written in list order.
            _writer.WriteStartElement((includePrefix ? _prefix : string.Empty) + elementName);

            if (attributes != null)
            {
                foreach (var attribute in attributes)
                {
                    _writer.WriteAttributeString(attribute.Key, attribute.Value);
                }
            }

            if (!String.IsNullOrEmpty(elementValue))
            {
                _writer.WriteString(elementValue);
            }

            _writer.WriteEndElement();
        }

        protected void FormatElementList(string elementName, IList items, List<string> attributes, bool createElement)
        {
            // A null or empty list writes nothing, not even the wrapper element.
            if (items == null || items.Count < 1)
                return;

            if (createElement)
            {
                _writer.WriteStartElement(_prefix + elementName);
            }

            bool nextAttributeIsName = true;
            string currentAttribute = "";
            // Without a wrapper, these attributes land on the caller's currently open element,
            // because they are written before the List element starts.
            if (attributes != null)
            {
                foreach (string attribute in attributes)
                {
                    if (nextAttributeIsName)
                    {
                        nextAttributeIsName = false;
                        currentAttribute = attribute;
                    }
                    else
                    {
                        nextAttributeIsName = true;
                        _writer.WriteAttributeString(currentAttribute, attribute);
                    }
                }
            }

            if (createElement)
            {
                // Written before the List start tag, because attributes can only go on a start tag
                // that is still open.
                _writer.WriteAttributeString("Type", "List");
            }

            _writer.WriteStartElement("List");
            foreach (object item in items)
            {
                // The text comes from item.ToString(), so a null item throws, and items whose text
                // is empty are dropped by FormatElementNoPrefix.
                FormatElementNoPrefix("Item", item.ToString());
            }
            // With a wrapper, these two calls close List and then the wrapper; without one, only
            // List is closed.
            if (createElement)
            {
                _writer.WriteEndElement();
            }
            _writer.WriteEndElement();
        }

        /// <summary>
        /// A null argument yields an empty pair of tags.
        /// </summary>
        protected string Bold(string s)
        {
            return boldStart + s + boldEnd;
        }

        protected string Italics(string s)
        {
            return italicStart + s + italicEnd;
        }

        protected string Underline(string s)
        {
            return underlineStart + s + underlineEnd;
        }

        protected void FormatTable(CSF_TableDto table)
        {
            _writer.WriteStartElement("Table");
            // bool.ToString() produces "True" or "False", and the Options values come out the same
            // way.
            _writer.WriteAttributeString("Custom", true.ToString());
            _writer.WriteAttributeString("ShowBorder", table.Options.ShowBorder.ToString());
            _writer.WriteAttributeString("ShowHeader", table.Options.ShowHeader.ToString());
            _writer.WriteAttributeString("Columns", table.Options.Columns.ToString());

            // One list is reused for every header and cell and cleared after each element, so
            // attributes never carry over between cells.
            var attributes = new List<KeyValuePair<string, string>>();
            table.Header.Columns.ForEach(cell =>
            {
                // Header attributes are written in the order Name, Width, ColSpan, Format. The
                // width written here is defaulTableWidthValue.
                AddNameWidthTableHeaders(attributes, cell.Value, defaulTableWidthValue);
                FormatTableCellAttributes(cell, attributes);

                FormatElementNoPrefix("Header", "", attributes);
                attributes.Clear();
            });

            table.Rows.ForEach(row =>
            {
                _writer.WriteStartElement("Row");
                row.Columns.ForEach(cell =>
                {
                    // Every cell gets ColSpan and Format attributes, so a Column element is
                    // written even when its value is empty.
                    FormatTableCellAttributes(cell, attributes);

                    FormatElementNoPrefix("Column", cell.Value, attributes);
                    attributes.Clear();
                });
                _writer.WriteEndElement();
            });

            _writer.WriteEndElement();
        }

        protected void FormatTableCellAttributes(CSF_CellDto cell, List<KeyValuePair<string, string>> attributes)
        {
            // Appends ColSpan and then Format; the caller must add any Name or Width pairs first
            // if they are to come before these.
            attributes.Add(new KeyValuePair<string, string>("ColSpan", cell.ColSpan.ToString()));

            List<string> formats = new List<string>();
            if (cell.Format.Bold) formats.Add(bold);
            if (cell.Format.Underline) formats.Add(underline);
            if (cell.Format.Italic) formats.Add(italic);
            if (cell.Format.Strikeout) formats.Add(strikeout);

            // Flags are joined in the fixed order Bold, Underline, Italic, Strikeout: Bold plus
            // Italic gives "Bold,Italic", and no flags gives an empty Format attribute that is
            // still written.
            attributes.Add(new KeyValuePair<string, string>("Format", string.Join(",", formats.ToArray())));
        }

        protected void AddNameWidthTableHeaders(List<KeyValuePair<string, string>> attributes, string nameValue, string widthValue = tableWidth)
        {
            // Appends a Name pair and then a Width pair, in that order.
            attributes.AddRange(CreateNameWidthTableHeaders(nameValue, widthValue));
        }

        protected List<KeyValuePair<string, string>> CreateNameWidthTableHeaders(string nameValue, string widthValue = defaulTableWidthValue)
        {
            // A new list is built on every call, so callers may change it freely.
            var attributes = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(tableName, nameValue),
                new KeyValuePair<string, string>(tableWidth, widthValue)
            };
            return attributes;
        }

        protected void FormatTable(string elementName, List<List<KeyValuePair<string, string>>> columnHeaders, List<List<string>> rows, bool variableColumnWidths, bool withElement = true)
        {
            if (withElement)
            {
                _writer.WriteStartElement(elementName);
            }
            _writer.WriteStartElement("Table");

            if (variableColumnWidths)
            {
                // Single="True" is written only when variableColumnWidths is set; otherwise the
                // attribute is left out.
                _writer.WriteAttributeString("Single", "True");
            }

            foreach (List<KeyValuePair<string, string>> header in columnHeaders)
            {
                // A header with no attribute pairs has no value either, so it is skipped entirely.
                FormatElementNoPrefix("Header", "", header);
            }

            foreach (List<string> row in rows)
            {
                _writer.WriteStartElement("Row");
                foreach (string column in row)
                {
                    // Cells without attributes use excludeIfNoValue, so an empty string leaves out
                    // its Column element and the row ends up with fewer columns.
                    FormatElementNoPrefix("Column", column);
                }
                _writer.WriteEndElement();
            }
            _writer.WriteEndElement();

            if (withElement)
            {
                _writer.WriteEndElement();
            }
        }

        protected List<List<string>> FormatFirstColumnDataType(List<List<string>> rows)
        {
            // Modifies each row in place and returns the same list.
            if (rows == null || !rows.Any())
            {
                return rows;
            }

            var offset = numberOfColumnsShown - 1;

            // Stops an endless loop: with offset 0 the while loop below would never advance.
            if (offset < 1)
            {
                return rows;
            }

            rows.ForEach(row =>
            {
                var column = numberOfColumnsShown;
                var values = new List<int>() { };
                // With 5 shown columns and offset 4, a 13-item row gets insertion points [5, 9];
                // the loop stops at 13 because it is not below the count. Rows of five or fewer
                // items are unchanged.
                while (column < row.Count)
                {
                    values.Add(column);
                    column += offset;
                }
                // Inserting from the highest index first keeps the lower positions valid.
                // Inserting at 9 and then 5 turns r0..r12 into r0–r4, r0, r5–r8, r0, r9–r12, i.e.
                // groups of five that each start with r0.
                values.Reverse();
                values.ForEach(spot =>
                {
                    row.Insert(spot, row[0]);
                });
            });

            return rows;
        }

        protected string NewLineSeparatedList(List<string> stringSet)
        {
            StringBuilder outputString = new StringBuilder("");
            foreach (string item in stringSet)
            {
                // The marker follows every item, including the last: ["a","b"] gives
                // "a<newline/>b<newline/>". A null list throws.
                outputString.Append(item + newlineInXml);
            }
            return outputString.ToString();
        }

        public void FormatDateNode(string nodeName, DateTime dateValue)
        {
            _writer.WriteStartElement(_prefix + nodeName);
            // MinValue counts as no date: each child is written with two spaces, which are
            // non-empty, so all the child elements still appear.
            if (dateValue.Equals(DateTime.MinValue))
            {
                FormatAllDateElements("  ", false, false);
            }
            else
            {
                FormatAllDateElements(dateValue, false, false);
            }
            _writer.WriteEndElement();
        }

        public void FormatGroupedDateNodes(string nodeName, List<(string, DateTime)> groupedValues)
        {
            // The wrapper is always written, but a child element is left out when every date in
            // the group is MinValue, because its joined text is empty.
            _writer.WriteStartElement(_prefix + nodeName);
            FormatAllGroupedDateElements(groupedValues, false, false);
            _writer.WriteEndElement();
        }

        public string FormatGroupedDateNode(List<(string, DateTime)> groupedValue, string dateFormat)
        {
            // Example: [("Start", 2015-12-25)] with "MM/dd/yyyy" gives "<bold>Start</bold>:
            // 12/25/2015". Pairs whose date is MinValue are dropped, and the rest are joined with
            // the newline marker.
            return string.Join(newlineInXml, groupedValue.Select(x => FormatGroupDateNode(x, dateFormat)).Where(x => !string.IsNullOrEmpty(x)));
        }

        protected string FormatGroupDateNode((string, DateTime) groupedValue, string dateFormat)
        {
            if (!groupedValue.Item2.Equals(DateTime.MinValue))
            {
                return this.Bold(groupedValue.Item1) + ": " + groupedValue.Item2.ToString(dateFormat);
            }
            return string.Empty;
        }

        protected void FormatAllGroupedDateElements(List<(string, DateTime)> groupedValues, bool encoded = false, bool includePrefix = false, bool excludeIfNoValue = true)
        {
            // One element per DateNodeType, in Enum.GetValues order, each holding the whole group
            // formatted with that type's pattern.
            var dateNodeTypes = Enum.GetValues(typeof(DateNodeType)).Cast<DateNodeType>().ToList();
            dateNodeTypes.ForEach(dateNodeType =>
            {
                FormatGroupedDateElement(dateNodeType, groupedValues, encoded, includePrefix, excludeIfNoValue);
            });
        }

        protected void FormatGroupedDateElement(DateNodeType dateNodeType, List<(string, DateTime)> groupedValues, bool encoded = false, bool includePrefix = false, bool excludeIfNoValue = true)
        {
            FormatElement(dateNodeType.ToString(), FormatGroupedDateNode(groupedValues, GetDateTypeFormat(dateNodeType)), encoded, includePrefix, excludeIfNoValue);
        }

        protected void FormatAllDateElements(string overrideValue, bool encoded = false, bool includePrefix = false, bool excludeIfNoValue = true)
        {
            // The same override text goes into every date type's element.
            var dateNodeTypes = Enum.GetValues(typeof(DateNodeType)).Cast<DateNodeType>().ToList();
            dateNodeTypes.ForEach(dateNodeType =>
            {
                FormatDateElement(dateNodeType, overrideValue, encoded, includePrefix, excludeIfNoValue);
            });
        }

        protected void FormatAllDateElements(DateTime dateValue, bool encoded = false, bool includePrefix = false, bool excludeIfNoValue = true)
        {
            var dateNodeTypes = Enum.GetValues(typeof(DateNodeType)).Cast<DateNodeType>().ToList();
            dateNodeTypes.ForEach(dateNodeType =>
            {
                FormatDateElement(dateNodeType, dateValue, encoded, includePrefix, excludeIfNoValue);
            });
        }

        protected void FormatDateElement(DateNodeType dateNodeType, string overrideValue, bool encoded = false, bool includePrefix = false, bool excludeIfNoValue = true)
        {
            FormatElement(dateNodeType.ToString(), overrideValue, encoded, includePrefix, excludeIfNoValue);
        }

        protected void FormatDateElement(DateNodeType dateNodeType, DateTime dateValue, bool encoded = false, bool includePrefix = false, bool excludeIfNoValue = true)
        {
            // For an undefined value the format is empty, and DateTime.ToString treats an empty
            // format as the general "G" pattern.
            FormatElement(dateNodeType.ToString(), dateValue.ToString(GetDateTypeFormat(dateNodeType)), encoded, includePrefix, excludeIfNoValue);
        }

        public string GetDateTypeFormat(DateNodeType dateNodeType)
        {
            // Maps each DateNodeType to its pattern; undefined values fall through to an empty
            // string.
            switch (dateNodeType)
            {
                case DateNodeType.Text:
                    return dateFormatMdy;
                case DateNodeType.MonthDayYear:
                    return dateFormatNumbers;
                case DateNodeType.DayMonthYear:
                    return dateFormatdMy;
                case DateNodeType.MonthDayYearTime:
                    return dateFormatNumbersTime;
                case DateNodeType.DayOfWeekMonthDayYear:
                    return dateFormatdMdy;
                default:
                    return string.Empty;
            }
        }
    }
}
