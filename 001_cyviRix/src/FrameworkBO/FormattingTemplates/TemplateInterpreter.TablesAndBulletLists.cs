/*
 * Fills template fields in a text control from XML data, as plain text, checkbox glyphs, values
 * looked up by guid, tables or indented bullet lists. Most methods wrap their output the same way:
 * InsertBorderText with Preceed, then the content, then InsertBorderText with Succeed, all driven
 * by the parameters that FieldInfo reads from the field. InsertTable chooses between a custom
 * table, one table, or a run of tables of up to five columns. InsertList chooses between formatted
 * text, items joined into one string, and a recursive bullet list that uses InsertXmlString for
 * inline styling. The table methods share state with the rest of the class: idOffset,
 * tableIdOffset and lastTableID decide table IDs and count tables, and tableBorder gives the
 * border color.
 */
#region Using Directives
using System;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Xml.XPath;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using TXTextControl;

using cyviRix.Framework.Xml;

using FrameworkBO.Util.DataFormatters.ContentSourceUtils;

#endregion Using Directives
namespace FrameworkBO.FormattingTemplates
{
    public partial class TemplateInterpreter
    {
        #region Private Methods
        /// <summary>
        /// Writes plain text into a field. If the field has a SuppressIf parameter equal to the
        /// text, ignoring case, it returns at once and inserts neither the text nor any border
        /// text. For example, SuppressIf="N/A" with text "n/a" leaves the field untouched.
        /// </summary>
        private void PrepareFieldText(ITextControl textControl, TextField field, string text)
        {
            TXTextControlUtil.FieldInfo fi = new TXTextControlUtil.FieldInfo(field);
            string suppressIf = XUtil.GetAttributeValue(fi.Parameters, "SuppressIf");
            if (!string.IsNullOrEmpty(suppressIf) && string.Compare(text, suppressIf, true) == 0)
                return;
            // The order is preceding border text, then the value, then succeeding border text, so
            // the value sits between the two.
            InsertBorderText(BorderTextType.Preceed, fi, textControl, int.MinValue);
            SetFieldText(textControl, field, text);
            InsertBorderText(BorderTextType.Succeed, fi, textControl, int.MinValue);
        }

        /// <summary>
        /// Returns true when any comma-separated entry of selectionString, once trimmed, appears as
        /// a substring of baseString. A null or empty argument gives false. Example: base
        /// "Id=\"abc\"" and selection "x, abc" splits into "x" and " abc", trims the second to
        /// "abc", finds it, and returns true.
        /// </summary>
        private bool matchSelectedItems(string baseString, string selectionString)
        {
            bool match = false;

            if(!string.IsNullOrEmpty(baseString) && !string.IsNullOrEmpty(selectionString))
            {
                string[] splitSelect = selectionString.Split(new char[] { ',' });
                foreach (string split in splitSelect)
                {
                    // Contains is an ordinal, case-sensitive substring test. An entry that is
                    // empty after trimming, as in "a,,b", matches any base string.
                    if(baseString.Contains(split.Trim()))
                    {
                        match = true;
                        break;
                    }
                }
            }

            return match;
        }


        /// <summary>
        /// Sets the field text to the CHECKED or UNCHECKED glyph plus a space, chosen by whether
        /// the field's name holds one of the selected entries. Border text is always inserted on
        /// both sides, whatever the result. The field text is assigned directly here, not through
        /// SetFieldText.
        /// </summary>
        private void PrepareCheckBoxText(ITextControl textControl, TextField field, XAttribute selectedGuid)
        {
            TXTextControlUtil.FieldInfo fi = new TXTextControlUtil.FieldInfo(field);
            InsertBorderText(BorderTextType.Preceed, fi, textControl, int.MinValue);

            // A missing or empty selection always gives UNCHECKED, even for a field marked
            // NegativeTest="True".
            if (selectedGuid != null && selectedGuid.Value.Length > 0)
            {
                bool checkMatch = this.matchSelectedItems(field.Name, selectedGuid.Value);
                if (checkMatch)
                {
                    // NegativeTest="True" in the field name flips the outcome: a matched field
                    // shows UNCHECKED and an unmatched one shows CHECKED.
                    if (field.Name.Contains("NegativeTest=\"True\""))
                    {
                        field.Text = this.UNCHECKED + " ";
                    }
                    else
                    {
                        field.Text = this.CHECKED + " ";
                    }
                }
                else
                {
                    if (field.Name.Contains("NegativeTest=\"True\""))
                    {
                        field.Text = this.CHECKED + " ";
                    }
                    else
                    {
                        field.Text = this.UNCHECKED + " ";
                    }
                }
            }
            else
            {
                field.Text = this.UNCHECKED + " ";
            }
            InsertBorderText(BorderTextType.Succeed, fi, textControl, int.MinValue);
        }

        /// <summary>
        /// Looks up this field's text in a value made of "guid,text" entries separated by
        /// semicolons, using the field's Guid parameter. Example: with raw "g1,Red;g2,Blue" and the
        /// field's guid g2, the search finds g2, then the comma after it, steps past the comma and
        /// reads up to the end of the string, giving "Blue". Border text is inserted on both sides
        /// even when nothing is found.
        /// </summary>
        private void PrepareMappedFieldText(ITextControl textControl, TextField field, XAttribute node)
        {
            TXTextControlUtil.FieldInfo fi = new TXTextControlUtil.FieldInfo(field);
            InsertBorderText(BorderTextType.Preceed, fi, textControl, int.MinValue);

            Guid guid = XUtil.GetAttributeValue<Guid>(fi.Parameters, "Guid", Guid.Empty);

            string rawText = node.Value;
            // Guid.ToString() gives the lowercase hyphenated form, so the stored guid text must
            // use that form to match.
            int index = rawText.IndexOf(guid.ToString());
            if (index >= 0)
            {
                index = rawText.IndexOf(",", index);
                // If no comma follows the guid, the field text is left as it was.
                if (index > 0)
                {
                    index++;
                    int end = rawText.IndexOf(";", index);
                    // The last entry has no closing semicolon, so the end of the string closes it.
                    if (end < 0)
                        end = rawText.Length;
                    SetFieldText(textControl, field, rawText.Substring(index, (end - index)));
                }
            }
            InsertBorderText(BorderTextType.Succeed, fi, textControl, int.MinValue);
        }

        /// <summary>
        /// Turns an unbound checkbox value into text. With Layout "CheckedBox", a value containing
        /// "true" in any case is checked, and anything else, including a null node, is unchecked.
        /// With any other layout, only an exact "true" or "false" (any case) is read as a checkbox,
        /// and other text is written as it is. When checkbox style is turned off, checked shows the
        /// node's Label attribute and unchecked shows nothing.
        /// </summary>
        private void PrepareUnmappedCheckboxText(ITextControl textControl, TextField field, XElement node)
        {
            TXTextControlUtil.FieldInfo fi = new TXTextControlUtil.FieldInfo(field);

            string formatType = XUtil.GetAttributeValue(fi.Parameters, "Layout");
            string useCheckboxStyleData = XUtil.GetAttributeValue(fi.Parameters, FieldConstants.UseCheckboxStyle);

            // The style is on when the parameter is missing or equals "True" in any case. Any
            // other value, such as "False" or "no", turns it off.
            bool useCheckboxStyle = string.IsNullOrEmpty(useCheckboxStyleData) || //if not specified, we use defaults
                                    string.Equals(useCheckboxStyleData, bool.TrueString, StringComparison.CurrentCultureIgnoreCase);

            string txt = string.Empty;
            StringBuilder multipleValueData = new StringBuilder();

            // The comparison ignores case, and a null Layout counts as not equal.
            if (string.Compare(formatType, "CheckedBox", true) == 0)
            {
                if (node != null && !string.IsNullOrEmpty(node.Value))
                {
                    // This is a substring test, so any value that contains "true" counts as
                    // checked.
                    if (node.Value.ToLower().Contains("true"))
                    {
                        txt = useCheckboxStyle ? CHECKED : XUtil.GetAttributeValue(node, FieldConstants.Label);
                    }
                    else
                    {
                        txt = useCheckboxStyle ? UNCHECKED : string.Empty;
                    }
                }
                else
                {
                    txt = useCheckboxStyle ? UNCHECKED : string.Empty;
                }
            }
            else
            {
                // With a layout other than CheckedBox and an empty or missing node, txt stays
                // empty and the default is used.
                if (node != null && !string.IsNullOrEmpty(node.Value))
                {
                    if (node.Value != null && (node.Value.ToLower() == "true" || node.Value.ToLower() == "false"))
                    {
                        if (node.Value.ToLower() == "true")
                        {
                            txt = useCheckboxStyle ? CHECKED : XUtil.GetAttributeValue(node, FieldConstants.Label);
                        }
                        else
                        {
                            txt = useCheckboxStyle ? UNCHECKED : string.Empty;
                        }
                    }
                    else
                    {
                        // Example: "Yes" is written as "Yes", while "TRUE" with the style off is
                        // replaced by the Label attribute.
                        txt = node.Value;
                    }
                }
            }
            // Border text appears only around a non-empty result. An empty result, for instance an
            // unchecked box with the style off, goes to InsertDefault instead.
            if (!string.IsNullOrEmpty(txt))
            {
                InsertBorderText(BorderTextType.Preceed, fi, textControl, int.MinValue);
                SetFieldText(textControl, field, txt);
                InsertBorderText(BorderTextType.Succeed, fi, textControl, int.MinValue);
            }
            else
            {
                InsertDefault(field, textControl);
            }
        }

        //NOTE: 'StaticText' with the XcyviRix element name is used to hold the value of the item in this case (as opposed to a static text value to display).
        private void PrepareUnmappedRadioButtonText(ITextControl textControl, TextField field, XElement node)
        {
            // A null node or a blank value leaves the field untouched: no border text, no value
            // and no default is written.
            string radioButtonValue = node?.Value;

            if (!string.IsNullOrWhiteSpace(radioButtonValue))
            {
                TXTextControlUtil.FieldInfo fi = new TXTextControlUtil.FieldInfo(field);
                InsertBorderText(BorderTextType.Preceed, fi, textControl, int.MinValue);
                SetFieldText(textControl, field, radioButtonValue);
                InsertBorderText(BorderTextType.Succeed, fi, textControl, int.MinValue);
            }
        }

        //NOTE: 'StaticText' with the XcyviRix element name is used to hold the value of the item in this case (as opposed to a static text value to display).
        private void PrepareUnmappedSelectListText(ITextControl textControl, TextField field, XElement node)
        {
            // The same rule as for radio buttons holds: a null node or a blank value writes
            // nothing at all.
            string selectedListItemValue = node?.Value;

            if (!string.IsNullOrWhiteSpace(selectedListItemValue))
            {
                TXTextControlUtil.FieldInfo fi = new TXTextControlUtil.FieldInfo(field);
                InsertBorderText(BorderTextType.Preceed, fi, textControl, int.MinValue);
                SetFieldText(textControl, field, selectedListItemValue);
                InsertBorderText(BorderTextType.Succeed, fi, textControl, int.MinValue);
            }          
        }

        /// <summary>
        /// Sends a table element to the right builder. Custom="true" always goes to
        /// InsertCustomTable without header widths. Otherwise at least one Header and one Row are
        /// needed, or nothing is written. More than five headers with no Single attribute splits
        /// the table; anything else makes one table. For example, 8 headers go to
        /// InsertMultipleTables, but 8 headers with Single present make one table.
        /// </summary>
        private void InsertTable(ITextControl textControl, XElement node, TextField field)
        {
            XElement[] headers = node.Elements("Header").ToArray();
            IEnumerable<XElement> rows = node.Elements("Row");
            XAttribute single = node.Attribute("Single");
            
            // A missing Custom attribute makes the whole expression null, which is not equal to
            // "true".
            if (node.Attribute("Custom")?.Value.ToLower()=="true")
            {
                InsertCustomTable(textControl, node, field, headers, rows, false);
                return;
            }
            if (headers.Count() > 0 && rows.Count() > 0)
            {
                if (headers.Count() > 5 && single == null)
                    InsertMultipleTables(textControl, node, field, headers, rows);
                else
                    InsertSingleTable(textControl, node, field, headers, rows, single != null);
            }
        }

        //FYI, with tables we tend to prefer optional tags to just light up the elements or attributes we want to handle in our
        //interpretter without touching the XDocuments so that both the databound and styling can be driven by the same XDocument 
        private void InsertMultipleTables(ITextControl textControl, XElement node, TextField field, XElement[] headers, IEnumerable<XElement> rows)
        {
            // Splits a wide table into successive tables of at most five columns, and each table
            // repeats every Row under its own header row. Table IDs start at field.ID + idOffset
            // and go up by one per table. With ColumnOneNotHeader, the first header and each row's
            // first column are repeated as the leading column of every table.
            int x = 1;
            int y = 2;
            int headerCount = headers.Length;
            InputPosition position;
            bool hasChecked = XUtil.HasAttribute(node, "ColumnOneNotHeader");//If ColumnOne is not header, we will not featur a header row
            // With preceding text, the table goes after the field's current text. Without it, the
            // field is emptied and the table starts at the field's start.
            if (field.Name.Contains("PreceedText="))
            {
                InsertBorderText(BorderTextType.Preceed, new TXTextControlUtil.FieldInfo(field), textControl, int.MinValue);
                position = new InputPosition(field.Start + field.Text.Length);
            }
            else
            {

                field.Text = string.Empty;
                position = new InputPosition(field.Start);
            }
            textControl.InputPosition = position;
            int tableBaseID = field.ID + idOffset;
            int columns = 5;
            int headerOffset = 0;
            if (hasChecked)
                headerOffset = 1;
            bool firstWasHeader = true;//So, we can drop down 5 or 4 header starts
            while (headerCount > 0)
            {
                // Each table has one header row plus one row per data row. If the control cannot
                // add the table, the loop stops and the tables made so far remain.
                bool tableOk = textControl.Tables.Add(rows.Count() + 1, columns, tableBaseID);
                if (!tableOk)
                    break;
                TXTextControl.Table table = textControl.Tables.GetItem(tableBaseID);
                // Every column except the last is set to 90% of the first column's starting width,
                // because the loop stops before Columns.Count.
                int width = (int)(table.Columns.GetItem(1).Width * .9);
                for (int i = 1; i < table.Columns.Count; i++)
                    table.Columns.GetItem(i).Width = width;
                x = 1;
                // The repeated first column takes the first header's Name and a gray background,
                // then the header loop starts at column 2.
                if (hasChecked)
                {
                    XElement header = headers.FirstOrDefault();
                    XAttribute attribute = header.Attribute("Name");
                    if (attribute != null)
                        table.Cells.GetItem(1, x).Text = attribute.Value;
                    table.Cells.GetItem(1, x).CellFormat.BackColor = System.Drawing.Color.LightGray;
                    x++;
                }
                // Headers are copied from headerOffset until the table's last column is filled.
                // With the leading column, the loop breaks after four headers because x goes past
                // Columns.Count.
                for (int i = headerOffset; i < (headerOffset + columns); i++)
                {
                    XElement header = headers[i];
                    if (header.HasAttributes)
                    {
                        XAttribute attribute = header.Attribute("Name");
                        if (attribute != null)
                            table.Cells.GetItem(1, x).Text = attribute.Value;
                        table.Cells.GetItem(1, x).CellFormat.BackColor = System.Drawing.Color.LightGray;
                    }
                    x++;
                    if (x > table.Columns.Count)
                        break;
                }
                // lastTableID counts the tables made, once for each table.
                lastTableID++;
                // Data rows start at row 2, under the header row.
                y = 2;
                foreach (XElement e in rows)
                {
                    XElement[] cols = e.Elements("Column").ToArray();
                    if (cols != null)
                    {
                        x = 1;
                        
                        if (hasChecked)
                        {
                            XElement check = cols.FirstOrDefault();
                            TXTextControl.TableCell cell = table.Cells.GetItem(y, x);
                            cell.Text = check.Value;
                            cell.CellFormat.LeftBorderWidth = 1;
                            cell.CellFormat.LeftBorderColor = this.tableBorder;
                            cell.CellFormat.RightBorderWidth = 1;
                            cell.CellFormat.RightBorderColor = this.tableBorder;
                            cell.CellFormat.TopBorderWidth = 1;
                            cell.CellFormat.TopBorderColor = this.tableBorder;
                            cell.CellFormat.BottomBorderWidth = 1;
                            cell.CellFormat.BottomBorderColor = this.tableBorder;
                            x++;
                        }
                        // Data cells use the same header offset, so each table shows the same
                        // columns of every row as its header row.
                        for (int i = headerOffset; i < (headerOffset + columns) && i < cols.Count(); i++)
                        {
                            XElement cell = cols[i];
                            if(x> headers.Length)
                                break;
                            TXTextControl.TableCell c = table.Cells.GetItem(y, x);
                            c.Text = cell.Value;
                            c.CellFormat.LeftBorderWidth = 1;
                            c.CellFormat.LeftBorderColor = this.tableBorder;
                            c.CellFormat.RightBorderWidth = 1;
                            c.CellFormat.RightBorderColor = this.tableBorder;
                            c.CellFormat.TopBorderWidth = 1;
                            c.CellFormat.TopBorderColor = this.tableBorder;
                            c.CellFormat.BottomBorderWidth = 1;
                            c.CellFormat.BottomBorderColor = this.tableBorder;
                            x++;
                            if (x > table.Columns.Count)
                                break;

                        }
                    }
                    y++;
                }
                tableBaseID++;
                // Example with 12 headers and no leading column: the tables hold headers 0-4, 5-9
                // and 10-11, because headerCount goes 12, 7, 2, -3 and the last table's column
                // count becomes 2. With the leading column, the tables hold header 0 plus 1-4,
                // then 5-8, then 9-11. Only the first table takes five new headers, which is why
                // its count drops by 5 and later ones by 4.
                if (hasChecked)
                {
                    if (firstWasHeader)
                        headerCount = headerCount - 5;
                    else
                        headerCount = headerCount - 4;
                    headerOffset = headerOffset + 4;
                    if (headerCount < 5)
                        columns = headerCount + 1;
                    firstWasHeader = false;
                }
                else
                {
                    headerCount = headerCount - 5;
                    headerOffset = headerOffset + 5;
                    if (headerCount < 5)
                        columns = headerCount;
                }
                //Move the input position one over to break the table
                int tempPosition = textControl.InputPosition.TextPosition+1;
                textControl.InputPosition = new InputPosition(textControl.InputPosition.TextPosition + 1);
                if (textControl.InputPosition.TextPosition < tempPosition)
                {
                    textControl.TextChars.Add(ControlChars.NewLine);
                    textControl.InputPosition = new InputPosition(tempPosition);
                }
            }
            // idOffset is saved past the last ID used, so a later table built by this method gets
            // a new ID.
            this.idOffset = tableBaseID + 1;//If we're going to have another table after this
        }

        /// <summary>
        /// Joins several table elements into one control table and returns how many were included,
        /// or 0 if none were valid or the table could not be made. A table counts only when it has
        /// at least one Header and one Row. The column count is the largest header count among
        /// them.
        /// </summary>
        private int InsertTables(ITextControl textControl, XElement[] tables, TextField field)
        {
            int id = field.ID + this.tableIdOffset;
            int totalRows = 0;
            int totalColumns = 0;
            List<XElement> validTables = new List<XElement>();
            foreach (XElement table in tables)
            {
                XElement[] headers = table.Elements("Header").ToArray();
                IEnumerable<XElement> rows = table.Elements("Row");
                int headersCount = headers.Count();
                int rowsCount = rows.Count();
                if (headersCount > 0 && rowsCount > 0)
                {
                    validTables.Add(table);
                    totalRows = totalRows + rowsCount;
                    if (totalColumns < headersCount)
                        totalColumns = headersCount;
                }
            }

            if (validTables.Count == 0)
                return 0;

            // Each table adds one header row, and one spacer row goes between tables. Example:
            // tables with 3 rows and 4 headers and with 2 rows and 6 headers give 3 + 2 + 2 + 1 =
            // 8 rows and 6 columns.
            totalRows = totalRows + validTables.Count + (validTables.Count - 1);//One for each header, plus one for a spacer line

            // Both border texts are inserted at the field's start before the field is emptied,
            // then the input goes back to the field's start, where the table is created.
            textControl.InputPosition = new InputPosition(field.Start);
            if (field.Name.Contains("PreceedText="))
            {
                InsertBorderText(BorderTextType.Preceed, new TXTextControlUtil.FieldInfo(field), textControl, int.MinValue);
            }
            if (field.Name.Contains("SucceedText="))
            {
                InsertBorderText(BorderTextType.Succeed, new TXTextControlUtil.FieldInfo(field), textControl, int.MinValue);
            }

            field.Text = string.Empty;
            textControl.InputPosition = new InputPosition(field.Start);
            if (!textControl.Tables.Add(totalRows, totalColumns, id))
                return 0;
            TXTextControl.Table tableItem = textControl.Tables.GetItem(id);
            // The cast to object compares the reference to null directly, skipping any equality
            // operator the type may define.
            if ((object)tableItem == null)
                return 0;
            lastTableID++;
            // count is the current row of the shared table and runs through every valid table in
            // turn.
            int count = 1;
            foreach (XElement t in validTables)
            {
                XElement[] headers = t.Elements("Header").ToArray();
                IEnumerable<XElement> rows = t.Elements("Row");
                // All tables share one set of columns, so the widths set for each table overwrite
                // the ones before. The widths of the last valid table are the ones that stay.
                bool useWidths = t.Attribute("UseHeaderWidths")?.Value.ToLower() == "true";
                int width = (int)(tableItem.Columns.GetItem(1).Width * .9);
                if (useWidths)
                {
                    for (int i = 1; i <= headers.Length; i++)
                    {
                        XElement header = headers[i - 1];
                        XAttribute parsedwidth = header.Attribute("Width");
                        // With UseHeaderWidths, every header must carry a numeric Width attribute,
                        // or int.Parse here throws.
                        width = int.Parse(parsedwidth.Value);
                        tableItem.Columns.GetItem(i).Width = width;
                    }
                }
                else
                {
                    for (int i = 1; i <= headers.Length; i++)
                        tableItem.Columns.GetItem(i).Width = width;
                }
                int x = 1;
                foreach (XElement header in headers)
                {
                    if (header.HasAttributes)
                    {
                        XAttribute attribute = header.Attribute("Name");
                        if (attribute != null)
                            tableItem.Cells.GetItem(count, x).Text = attribute.Value;
                        tableItem.Cells.GetItem(count, x).CellFormat.BackColor = System.Drawing.Color.LightGray;
                    }
                    x++;
                }
                count++;
                foreach (XElement e in rows)
                {
                    IEnumerable<XElement> cols = e.Elements("Column");

                    if (cols != null)
                    {
                        x = 1;
                        foreach (XElement s in cols)
                        {
                            // Columns beyond this table's own header count are dropped, even when
                            // the shared table is wider.
                            if (x > headers.Length)
                                break;
                            else
                            {
                                TXTextControl.TableCell c = tableItem.Cells.GetItem(count, x);
                                this.SetTableCell(c, s.Value, 1, this.tableBorder);
                                x++;
                            }
                        }
                    }
                    count++;
                }
                // This step skips the spacer row that separates this table from the next one.
                count++;
            }
            return validTables.Count;
        }

        /// <summary>
        /// Writes text into a cell and gives all four borders the same width and color.
        /// InsertTables uses this helper, while the other table methods set the same values inline.
        /// </summary>
        private void SetTableCell(TXTextControl.TableCell cell, string text, int borderWidth, System.Drawing.Color borderColor)
        {
            cell.Text = text;
            cell.CellFormat.LeftBorderWidth = borderWidth;
            cell.CellFormat.LeftBorderColor = borderColor;
            cell.CellFormat.RightBorderWidth = borderWidth;
            cell.CellFormat.RightBorderColor = borderColor;
            cell.CellFormat.TopBorderWidth = borderWidth;
            cell.CellFormat.TopBorderColor = borderColor;
            cell.CellFormat.BottomBorderWidth = borderWidth;
            cell.CellFormat.BottomBorderColor = borderColor;
        }

        /// <summary>
        /// Writes list data into a field and checks three forms in order. First, a FormattedList
        /// used with Layout="List". Second, several List children, each giving one line. Third, a
        /// single List whose items are joined together. A node without child elements writes
        /// nothing, not even border text.
        /// </summary>
        private void InsertList(XElement node, ITextControl textControl, TextField field)
        {
            if (!node.HasElements)
                return;
            TXTextControlUtil.FieldInfo fi = new TXTextControlUtil.FieldInfo(field);
            XElement eList = node.Element("List");
            IEnumerable<XElement> values = node.Elements("List");
            // A FormattedList with Format='xml' is preferred. Otherwise the first FormattedList is
            // used, whatever its format.
            XElement eFormattedList = node.XPathSelectElement("FormattedList[@Format='xml']");
            if (eFormattedList == null)
                eFormattedList = node.Element("FormattedList");
            IEnumerable<XElement> enumEList = null;

            if (eList != null && eList.HasElements)
                enumEList = eList.Elements();
            Boolean formatLayoutList = field.Name.Contains("Layout=\"List\"");
            string preValue = XUtil.GetAttributeValue(fi.Parameters, "PreceedText");//Internal prepend text for List types
            // Preceding text is added only when PreceedText is set and there is content: a
            // formatted list under list layout, or a non-empty child of the first List.
            bool hasContent = !string.IsNullOrEmpty(preValue) && ((formatLayoutList && eFormattedList != null) || (enumEList != null && enumEList.Where(i => !string.IsNullOrEmpty(i.Value)).Count() > 0));
            if (hasContent)
                InsertBorderText(BorderTextType.Preceed, fi, textControl, int.MinValue);
            if (formatLayoutList && eFormattedList != null)
            {
                
                if (XUtil.GetAttributeValue(eFormattedList, "Format") == "xml")
                {
                    // The xml bullet path returns early, so no succeeding border text is added
                    // after a bullet list.
                    InsertBulletList(textControl, field, eFormattedList);
                    return;
                }
                else
                {
                    // One trailing newline is removed, but a value that is only "\n" is kept as it
                    // is.
                    if ( eFormattedList.Value.EndsWith("\n") && eFormattedList.Value.Length > 1)
                        SetFieldText(textControl, field, eFormattedList.Value.Substring(0, eFormattedList.Value.Length - 1));
                    else
                        SetFieldText(textControl, field, eFormattedList.Value);

                }
            }
            else if (values.Count() > 1)
            {
                StringBuilder temp = new StringBuilder();
                foreach (XElement value in values)
                {
                    // A List with no child elements adds no line at all, not even a newline.
                    if (value.HasElements)
                    {
                        bool semi = false;
                        foreach (XElement e in value.Elements())
                        {
                            // Only children whose local name ends with "Item" are written, and
                            // other children do not affect the separators.
                            if (e.Name.LocalName.EndsWith("Item"))
                            {
                                if (semi)
                                    temp.Append("; ");
                                else
                                    semi = true;
                                temp.Append(e.Value);
                            }
                        }
                        temp.Append("\n");
                    }
                }
                SetFieldText(textControl, field, temp.ToString());
            }
            else if (enumEList != null)
            {
                StringBuilder temp = new StringBuilder();
                bool semi = false;
                foreach (XElement item in enumEList)
                {
                    // Example: <List><AItem>a</AItem><BItem>b</BItem></List> gives "a; b", or
                    // "a\nb" when the field uses Layout="List".
                    if (item.Name.LocalName.EndsWith("Item"))
                    {
                        if (semi)
                        {
                            if (formatLayoutList)
                                temp.Append("\n");
                            else
                                temp.Append("; ");
                        }
                        else
                            semi = true;
                        temp.Append(item.Value);
                    }
                }
                SetFieldText(textControl, field, temp.ToString());
            }
            // This runs on every path that does not return early, even when no branch wrote any
            // text.
            InsertBorderText(BorderTextType.Succeed, fi, textControl, int.MinValue);
        }

        private void InsertBulletList(ITextControl textControl, TextField field, XElement edata)
        {
            TXTextControlUtil.FieldInfo fi = new TXTextControlUtil.FieldInfo(field);
            // The defaults are no blank lines between entries, the color's default value for
            // top-level items, and a MaxLevel of 0, which writes every child as a flat " - " line.
            Boolean lineBetween = XUtil.GetAttributeValue<bool>(fi.Parameters, "LineBetween", false);
            System.Drawing.Color level0Color = XUtil.GetAttributeValue<System.Drawing.Color>(fi.Parameters, "Color", default(System.Drawing.Color));
            int maxLevel = XUtil.GetAttributeValue<int>(fi.Parameters, "MaxLevel", 0);
         

            textControl.Selection = new Selection(field.Start + field.Length - 1, 0);//Seems to help everything stay in the same flow when the selection text gets messed with
            textControl.Selection.Text = "";//Seems to help everything stay in the same flow when the selection text gets messed with
            // Insertion starts at the field's end, and the color for deeper levels is the one read
            // from the current selection.
            int pos = field.Start + field.Length;
            InsertBulletList(textControl, ref pos, edata, 0, maxLevel, lineBetween, level0Color, textControl.Selection.ForeColor);
        }

        /// <summary>
        /// Writes each child of eParent as an indented entry and advances pos through the ref
        /// parameter so the caller can go on from there. Above maxLevel, an entry writes its
        /// heading and then its children one level deeper. At maxLevel, an entry becomes a " - "
        /// line with inline styling.
        /// </summary>
        private void InsertBulletList(ITextControl textControl, ref int pos, XElement eParent, int level, int maxLevel, bool lineBetween, System.Drawing.Color level0Color, System.Drawing.Color defaultColor)
        {
            if (!eParent.HasElements)
                return;
            ParagraphFormat paraFormat = new ParagraphFormat();
            // Example: level 0 gives a left indent of 100 and a hanging indent of 300. Level 2
            // gives 500 and 700.
            paraFormat.LeftIndent = 100 + (200 * level);
            paraFormat.HangingIndent = paraFormat.LeftIndent + 200;
            foreach (XElement e in eParent.Elements())
            {
                textControl.Select(pos, 0);
                textControl.Selection.ParagraphFormat = paraFormat;
                if (level == 0)
                    textControl.Selection.ForeColor = level0Color;
                else
                    textControl.Selection.ForeColor = defaultColor;
                // The text written is the string form of the entry's first child node, which is
                // its heading when it has children.
                textControl.Selection.Text = string.Format("{0}", e.FirstNode.ToString());
                // pos is read back from the selection, so the next insertion carries on where the
                // control left it.
                pos = textControl.Selection.Start;
                if (level < maxLevel)
                {
                    //we add a new line before we start going deeper which can cause 
                    //looping if we do not add the new line into the textControl and then remove it after the looping action.... 
                    textControl.Select(pos, 0);
                    textControl.Selection.Text = "\n";
                    pos = textControl.Selection.Start;
                    InsertBulletList(textControl, ref pos, e, level + 1, maxLevel, lineBetween, level0Color, defaultColor);
                    pos = textControl.Selection.Start;
                    // When LineBetween is set, a blank line separates top-level entries, but none
                    // follows the last one.
                    if (level == 0 & lineBetween && e.NextNode != null)
                    {
                        textControl.Select(pos, 0);
                        textControl.Selection.Text = "\n";
                        pos = textControl.Selection.Start;
                    }
                }
                else
                {
                    string xml;
                    // A leaf entry uses its own value. An entry with children uses only the value
                    // of its first descendant.
                    if (e.Descendants().Count() == 0)
                        xml = string.Format("<p> - {0}</p>", e.Value);
                    else
                        xml = string.Format("<p> - {0}</p>", e.Descendants().First().Value);

                    XElement eValues = XUtil.TryParse(xml, true, (IWin32Window)null);
                    // If the text does not parse as XML, the fallback p element holds the same
                    // text as a single text node, so no inline styling is applied.
                    if (eValues == null)
                        eValues = new XElement("p", " - " + (e.Descendants().Count() == 0 ? e.Value : e.Descendants().First().Value));
                    Selection selection = new Selection(pos, 0);
                    selection.ForeColor = defaultColor;
                    InsertXmlString(eValues, ref pos, textControl, selection);
                    // The trailing newline is added only for entries with descendants, and only
                    // when LineBetween is set or MaxLevel is above 0.
                    if (lineBetween || maxLevel > 0)
                    {
                        if (e.Descendants().Count() > 0)
                        {
                            textControl.Select(pos, 0);
                            textControl.Selection.Text = "\n";
                        }
                    }
                    pos = textControl.Selection.Start;
                }
            }
        }

        /// <summary>
        /// Walks the nodes of eValue and writes text through one shared selection. A Bold, Italic,
        /// Strikeout or Underline element, matched without regard to case, turns its style on for
        /// its children and off after them. Other elements pass their children through with no
        /// styling. Example: "&lt;p&gt; - a &lt;Bold&gt;b&lt;/Bold&gt;&lt;/p&gt;" writes " - a " in
        /// plain text and "b" in bold.
        /// </summary>
        private void InsertXmlString(XElement eValue, ref int pos, ITextControl textControl, Selection selection)
        {
            foreach (XNode xNode in eValue.Nodes())
            {
                if (xNode.NodeType == XmlNodeType.Text)
                {
                    // The string form of a text node is XML-escaped, so the escapes are undone
                    // before the text is written.
                    selection.Text = xNode.ToString().XmlSpecialCharactersUnescape();
                    textControl.Selection = selection;//Don't trust this, but it should fire the appropriate event that it needs
                    pos = textControl.Selection.Start;
                }
                else if (xNode.NodeType == XmlNodeType.Element)
                {
                    XElement xAttributes = (XElement)xNode;
                    if (string.Compare(xAttributes.Name.LocalName, "Bold", true) == 0)
                        selection.Bold = true;
                    else if (string.Compare(xAttributes.Name.LocalName, "Italic", true) == 0)
                        selection.Italic = true;
                    else if (string.Compare(xAttributes.Name.LocalName, "Strikeout", true) == 0)
                        selection.Strikeout = true;
                    else if (string.Compare(xAttributes.Name.LocalName, "Underline", true) == 0)
                        selection.Underline = FontUnderlineStyle.StyleSingleAccounting;
                    InsertXmlString(xAttributes, ref pos, textControl, selection);
                    if (string.Compare(xAttributes.Name.LocalName, "Bold", true) == 0)
                        selection.Bold = false;
                    else if (string.Compare(xAttributes.Name.LocalName, "Italic", true) == 0)
                        selection.Italic = false;
                    else if (string.Compare(xAttributes.Name.LocalName, "Strikeout", true) == 0)
                        selection.Strikeout = false;
                    else if (string.Compare(xAttributes.Name.LocalName, "Underline", true) == 0)
                        selection.Underline = FontUnderlineStyle.None;
                }
            }
        }
        /// <summary>
        /// Builds one table from the Custom attributes. Columns sets the width in cells and
        /// defaults to 5 when missing or not a number. ShowHeader adds a gray header row,
        /// ShowBorder chooses between visible and zero-width borders, and ColSpan merges cells
        /// horizontally. The table ID is field.ID + 888 and does not use idOffset.
        /// </summary>
        private void InsertCustomTable(ITextControl textControl, XElement node, TextField field, XElement[] headers, IEnumerable<XElement> rows, bool useWidths = false)
        {
            bool showBorder = node.Attribute("ShowBorder")?.Value.ToLower() == "true";//Whether this style table should have borders -- for very custom things
            bool showHeader = node.Attribute("ShowHeader")?.Value.ToLower() == "true";//Whether this style table should have a header row
            int columns;
            if (!int.TryParse(node.Attribute("Columns")?.Value, out columns))
                columns = 5;//while X columns may have been interpreted from html grabber, need an override
            int x = 1;
            int y = 1;
            
            InputPosition position;
            textControl.InputPosition = new InputPosition(field.Start);
            if (field.Name.Contains("PreceedText="))
            {
                // The field is emptied on both paths. With PreceedText, the table goes after the
                // preceding text that is inserted.
                field.Text = string.Empty;
                InsertBorderText(BorderTextType.Preceed, new TXTextControlUtil.FieldInfo(field), textControl, int.MinValue);
                position = new InputPosition(field.Start + field.Text.Length);
            }
            else
            {
                field.Text = string.Empty;
                position = new InputPosition(field.Start);
            }
            textControl.InputPosition = position;
            int tableBaseID = field.ID + 888;
            int rowCount = rows.Count() + (showHeader ? 1 : 0);
            // With no rows and no header row, the method stops after the field has been emptied,
            // so nothing takes its place.
            if (rowCount < 1)
                return;
            textControl.Tables.Add(rowCount, columns, tableBaseID);
            TXTextControl.Table table = textControl.Tables.GetItem(tableBaseID);
            int width = (int)(table.Columns.GetItem(1).Width * .9);
            // Only as many columns as there are headers are resized. InsertTable always passes
            // false, so there the 90% width is used.
            if (useWidths)
            {
                for (int i = 1; i <= headers.Length; i++)
                {
                    XElement header = headers[i - 1];
                    XAttribute parsedwidth = header.Attribute("Width");
                    width = int.Parse(parsedwidth.Value);
                    table.Columns.GetItem(i).Width = width;
                }
            }
            else
            {
                for (int i = 1; i <= headers.Length; i++)
                    table.Columns.GetItem(i).Width = width;
            }
            if (showHeader)
            {
                foreach (XElement header in headers)
                {
                    int cspan = 1;

                    if (header.HasAttributes)
                    {
                        XAttribute attribute = header.Attribute("Name");
                        // A ColSpan that is missing or not a number counts as 1. Example: spans 2,
                        // 1 and 2 with Columns=5 merge cells 1-2, leave cell 3 alone and merge
                        // cells 4-5. A span of 0 leaves x where it is, so the next header lands in
                        // the same cell.
                        cspan = int.TryParse(header.Attribute("ColSpan")?.Value, out cspan) ? cspan : 1;
                        if (attribute != null)
                            table.Cells.GetItem(1, x).Text = attribute.Value;
                        table.Cells.GetItem(1, x).CellFormat.BackColor = System.Drawing.Color.LightGray;
                        if(cspan>1)
                        {
                            table.Select(1, x, 1, x + cspan - 1);
                            table.MergeCells();
                        }
                    }
                    x = x + cspan;
                }
                // With a header row, data starts at row 2. Without one, it starts at row 1.
                y++;
            }
            lastTableID++;
            foreach (XElement e in rows)
            {
                
                IEnumerable<XElement> cols = e.Elements("Column");

                if (cols != null)
                {
                    x = 1;
                    
                    foreach (XElement col in cols)
                    {
                        int cspan = 1;
                        cspan = int.TryParse(col.Attribute("ColSpan")?.Value, out cspan) ? cspan : 1;
                        // Columns that start after the last table column are dropped. This check
                        // comes before the cell is written.
                        if (x > columns)
                            break;

                        TXTextControl.TableCell cell = table.Cells.GetItem(y, x);
                        cell.Text = col.Value;
                        // FormatCustomTableCell runs before the border settings, so it cannot
                        // override them here.
                        this.FormatCustomTableCell(textControl, cell, col);
                        
                        if (showBorder)
                        {
                            cell.CellFormat.LeftBorderWidth = 1;
                            cell.CellFormat.LeftBorderColor = this.tableBorder;
                            cell.CellFormat.RightBorderWidth = 1;
                            cell.CellFormat.RightBorderColor = this.tableBorder;
                            cell.CellFormat.TopBorderWidth = 1;
                            cell.CellFormat.TopBorderColor = this.tableBorder;
                            cell.CellFormat.BottomBorderWidth = 1;
                            cell.CellFormat.BottomBorderColor = this.tableBorder;
                        }
                        else
                        {
                            // Without borders, the widths are set to zero and the border colors
                            // copy the cell's background color.
                            cell.CellFormat.LeftBorderWidth = 0;
                            cell.CellFormat.LeftBorderColor = cell.CellFormat.BackColor;
                            cell.CellFormat.RightBorderWidth = 0;
                            cell.CellFormat.RightBorderColor = cell.CellFormat.BackColor;
                            cell.CellFormat.TopBorderWidth = 0;
                            cell.CellFormat.TopBorderColor = cell.CellFormat.BackColor;
                            cell.CellFormat.BottomBorderWidth = 0;
                            cell.CellFormat.BottomBorderColor = cell.CellFormat.BackColor;
                        }

                        if (cspan > 1)
                        {
                            // A body ColSpan merges this cell with the cells to its right in the
                            // same row, and x then jumps past the merged cells.
                            table.Select(y, x, y, x + cspan - 1);
                            table.MergeCells();
                        }
                        x = x + cspan;

                    }
                }
                y++;
            }
        }
        #endregion Private Methods
    }
}
