/*
 * Renders XML data into the text control at the place of a text field, mostly as tables: header
 * tables built from row and column elements, tables built from attribute collections and
 * two-column name lists, plus RTF or HTML lists, signature lists, case module lines, default text
 * and HTML fragments. The table builders share one pattern. They clear the field, move input to
 * its start and add a table whose ID is the field ID plus an offset. They then size the columns
 * from the first column's width, border each cell in tableBorder and increment lastTableID.
 * Preceed, succeed and default texts come from field parameters named "{Type}Text", styled by
 * "{Type}Font..." parameters.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using TXTextControl;
using static FrameworkBO.FormattingTemplates.TXTextControlUtil;
using Image = System.Drawing.Image;
using Font = System.Drawing.Font;
#endregion
namespace FrameworkBO.FormattingTemplates
{
    public partial class TemplateInterpreter
    {
        /// <summary>
        /// Applies the font styles named in the column's comma-separated Format attribute to the
        /// whole table cell. Tokens are compared to the enum names exactly and are not trimmed, so
        /// "Bold,Italic" sets both styles while "Bold, Italic" sets only bold. A missing or empty
        /// Format leaves the cell untouched.
        /// </summary>
        private void FormatCustomTableCell(ITextControl textControl, TableCell cell, XElement column)
        {
            var format = column.Attribute("Format")?.Value;
            if (!string.IsNullOrEmpty(format))
            {
                var styles = format.Split(',').ToList();
                if (!styles.Any())
                {
                    return;
                }
                // The cell is selected first because the style flags below are set on the
                // control's current selection, not on the cell object.
                cell.Select();
                if (styles.Contains(FontStyles.Bold.ToString()))
                {
                    textControl.Selection.Bold = true;
                }
                if (styles.Contains(FontStyles.Underline.ToString()))
                {
                    // Underline is rendered as a double underline, the same as in
                    // GetBorderTextFormat, InsertDefault and InsertBorderText.
                    textControl.Selection.Underline = FontUnderlineStyle.Doubled;
                }
                if (styles.Contains(FontStyles.Italic.ToString()))
                {
                    textControl.Selection.Italic = true;
                }
                if (styles.Contains(FontStyles.Strike.ToString()))
                {
                    textControl.Selection.Strikeout = true;
                }
            }
        }

        /// <summary>
        /// Replaces the field with a table: row 1 holds the header names, and each row element
        /// fills one further row from its Column children. When useWidths is true, every header
        /// must carry an integer Width attribute; a missing one fails on attribute.Value and a
        /// non-integer one fails in int.Parse. Preceed text goes in before the table, and succeed
        /// text goes after the total length of the cell texts.
        /// </summary>
        private void InsertSingleTable(ITextControl textControl, XElement node, TextField field, XElement[] headers, IEnumerable<XElement> rows, bool useWidths)
        {
            // Row 1 is the header row, so data rows start at 2 and the table is created with
            // rows.Count() + 1 rows.
            int colCursor = 1;
            int headerCols = headers.Length;
            int rowCursor = 2;
            bool insertedTable = false;

            // Read from the field name now, before the field text is cleared below.
            bool isSuccTable = field.Name.Contains("SucceedText=");

            textControl.InputPosition = new InputPosition(field.Start);

            //Insert precede text if included.
            if (field.Name.Contains("PreceedText="))
            {
                // Preceed text is placed while the field still holds its original text, since
                // InsertBorderText positions it relative to the field.
                InsertBorderText(BorderTextType.Preceed, new FieldInfo(field), textControl);
            }

            field.Text = string.Empty;
            textControl.InputPosition = new InputPosition(field.Start);
            // The offset differs from the ones InsertCollection (555) and InsertNamedList (777)
            // use, so tables built by different methods for the same field get different IDs;
            // GetItem below finds the table by this ID.
            var tableFieldID = field.ID + 888;


            insertedTable = textControl.Tables.Add(rows.Count() + 1, headers.Length, tableFieldID);



            int selectionStart;
            int textOveragePreceeding = 0;

            if (insertedTable == false)
            {
                // The message names the last dotted segment of the field name before " <"; for
                // "Order.Lines.Items <...>" that is "Items". With no " <", the index -1 becomes 0,
                // the substring is empty and Split yields one empty entry, so the whole field name
                // is used. The failure is logged and then thrown, so no cell is written.
                var fieldTextIndex = field.Name.IndexOf(" <", StringComparison.Ordinal);
                fieldTextIndex = fieldTextIndex > 0 ? fieldTextIndex : 0;
                var fieldText = field.Name.Substring(0, fieldTextIndex).Split('.');
                var lastAttribute = fieldText.Last();
                lastAttribute = string.IsNullOrEmpty(lastAttribute) ? field.Name : lastAttribute;
                var message = "Field \"" + lastAttribute + "\" was unable to create a table. Update the \"" + lastAttribute + "\" field in the model to include a space separating it from fields next to it to potentially resolve this issue";
                Logging.LogMessage(Logging.MyAppLogger, message);
                throw new ApplicationException(message);
            }


            var table = textControl.Tables.GetItem(tableFieldID);
            //Split the table evenly, leaving 10% of the width blank.
            int columnWidth = (int)(table.Columns.GetItem(1).Width * 0.9);
            // With useWidths, each header's Width attribute sets its own column. Otherwise every
            // column gets 90% of the first column's initial width, so 2000 becomes 1800.
            if (useWidths)
            {
                for (int i = 1; i <= headers.Length; i++)
                {
                    var header = headers[i - 1];
                    XAttribute attribute = header.Attribute("Width");
                    columnWidth = int.Parse(attribute.Value);
                    table.Columns.GetItem(i).Width = columnWidth;
                }
            }
            else
            {
                for (int i = 1; i <= headers.Length; i++)
                {
                    table.Columns.GetItem(i).Width = columnWidth;
                }
            }

            foreach (var header in headers)
            {
                // A header without attributes leaves its label cell blank and uncoloured, but
                // colCursor still advances so later headers stay in their own columns.
                if (header.HasAttributes)
                {
                    //Insert the cell text for the header
                    TableCell labelCell = table.Cells.GetItem(1, colCursor);
                    labelCell.CellFormat.BackColor = System.Drawing.Color.LightGray;
                    XAttribute att = header.Attribute("Name");
                    if (att != null)
                    {
                        labelCell.Text = att.Value;
                    }
                }
                colCursor++;
            }

            // lastTableID is shared state of this class and is incremented once for each table
            // inserted.
            lastTableID++;

            //Insert the row's text for each column.
            selectionStart = textControl.Selection.Start;
            // The running total of cell text lengths, added to selectionStart, gives the position
            // for the succeed text. With a start of 100 and the cells "ab" and "cde", the succeed
            // text goes in at 105.
            textOveragePreceeding = 0;
            // These field parameters supply the substituted text and the fonts for cells that
            // carry one of the three marker values.
            XElement headerParams = new FieldInfo(field).Parameters;
            foreach (var row in rows)
            {
                var columns = row.Elements("Column");
                if (columns != null)
                {
                    colCursor = 1;
                    foreach (var column in columns)
                    {
                        // Column elements beyond the header count are skipped, so a row never
                        // writes past the table's last column.
                        if (colCursor > headerCols)
                        {
                            break;
                        }
                        //This is done to get the cell, We don't enter text into it if the text starts with any of the below values.
                        TableCell cell = table.Cells.GetItem(rowCursor, colCursor);
                        // A column whose whole value equals the string form of one of the three
                        // system GUIDs is treated as a placeholder rather than literal text.
                        BorderTextType type = column.Value == SystemGuid.FormattingModelPreceedTextUid.ToString() ? TemplateInterpreter.BorderTextType.Preceed //This represents the "PreceedText" 
                                            : column.Value == SystemGuid.FormattingModelDefaultTextUid.ToString() ? TemplateInterpreter.BorderTextType.Default//This represents the "DefaultText" 
                                            : column.Value == SystemGuid.FormattingModelSucceedTextUid.ToString() ? TemplateInterpreter.BorderTextType.Succeed//This represents the "SucceedText"  
                                            : TemplateInterpreter.BorderTextType.None;
                        // A placeholder cell shows the field parameter named after its type, such
                        // as "DefaultText" for the default marker, or an empty string if that
                        // parameter is absent; any other cell shows the column's own value.
                        var cellText = type != BorderTextType.None ? XUtil.GetAttributeValue(headerParams, type + "Text") ?? "" : column.Value;
                        // Border-text fonts are applied only when there is substituted text to
                        // show, using the matching "{Type}Font..." parameters.
                        if (type != BorderTextType.None && !string.IsNullOrEmpty(cellText))
                        {
                            Selection format = GetBorderTextFormat(type, headerParams);
                            SetTableCellFormat(cell, textControl, format);
                        }
                        cell.Text = cellText;
                        // Every data cell gets a one-unit border on all four sides in the
                        // tableBorder colour.
                        cell.CellFormat.LeftBorderWidth = 1;
                        cell.CellFormat.LeftBorderColor = tableBorder;
                        cell.CellFormat.RightBorderWidth = 1;
                        cell.CellFormat.RightBorderColor = tableBorder;
                        cell.CellFormat.TopBorderWidth = 1;
                        cell.CellFormat.TopBorderColor = tableBorder;
                        cell.CellFormat.BottomBorderWidth = 1;
                        cell.CellFormat.BottomBorderColor = tableBorder;
                        colCursor++;
                        // Placeholder cells count here at the length of their substituted text.
                        textOveragePreceeding += cellText.Length;
                    }
                }
                rowCursor++;
            }

            //Insert the succeed text.
            if (isSuccTable)
            {
                // An explicit position is passed instead of the field-based default that
                // InsertBorderText would otherwise compute.
                InsertBorderText(BorderTextType.Succeed, new FieldInfo(field), textControl, selectionStart + textOveragePreceeding);
            }
        }

        /// <summary>
        /// Builds a detached Selection that only carries the font settings of one border text type.
        /// These are read from the parameters "{Type}FontName", "{Type}FontSize", "{Type}FontBold",
        /// "{Type}FontItalic" and "{Type}FontUnderline". Bold and italic are always assigned, as
        /// false when absent; underline, font name and size are assigned only when given.
        /// </summary>
        private Selection GetBorderTextFormat(BorderTextType borderTextType, XElement fieldParams)
        {
            Selection sel = new Selection();

            string fontName = XUtil.GetAttributeValue(fieldParams, borderTextType + "FontName");
            // The size is read as a double and truncated, so 10.5 becomes 10; a zero or missing
            // value leaves the size unset.
            int fontSize = (int)XUtil.GetAttributeValue(fieldParams, borderTextType + "FontSize", 0D);
            sel.Bold = XUtil.GetAttributeValue(fieldParams, borderTextType + "FontBold", false);
            sel.Italic = XUtil.GetAttributeValue(fieldParams, borderTextType + "FontItalic", false);
            if (XUtil.GetAttributeValue(fieldParams, borderTextType + "FontUnderline", false))
            {
                sel.Underline = FontUnderlineStyle.Doubled;
            }
            if (!string.IsNullOrEmpty(fontName))
            {
                sel.FontName = fontName;
            }
            if (fontSize > 0)
            {
                // Parameters give points while the selection takes twentieths of a point, matching
                // the division by 20 in InsertRtfTextList; 12 becomes 240.
                sel.FontSize = fontSize * 20;
            }
            return sel;
        }

        /// <summary>
        /// Selects the whole cell and copies all six font properties from the detached format onto
        /// the control's selection. This includes any that GetBorderTextFormat left unset, so
        /// whatever the format holds for those is applied too.
        /// </summary>
        private void SetTableCellFormat(TableCell cell, ITextControl textControl, Selection selectionFormat)
        {
            cell.Select();
            textControl.Selection.Bold = selectionFormat.Bold;
            textControl.Selection.Italic = selectionFormat.Italic;
            textControl.Selection.Underline = selectionFormat.Underline;
            textControl.Selection.FontName = selectionFormat.FontName;
            textControl.Selection.FontSize = selectionFormat.FontSize;
            textControl.Selection.Strikeout = selectionFormat.Strikeout;
        }

        /// <summary>
        /// Turns a collection of XML elements into a table. In header mode each element is a row,
        /// its attributes are the columns, and the attribute names form a grey header row. In grid
        /// mode the node has a ColumnCount and the elements carry no attributes, so the element
        /// values flow row by row with no header. nodeIsCollection makes the node itself the
        /// collection; otherwise its Collection child is used, and without one the method does
        /// nothing.
        /// </summary>
        private void InsertCollection(ITextControl textControl, XElement node, TextField field, bool nodeIsCollection)
        {
            if (!node.HasElements)
            {
                return;
            }
            XElement collection = node.Element("Collection");
            XAttribute columnCountAttribute = null;
            if (node.HasAttributes)
            {
                columnCountAttribute = node.Attribute("ColumnCount");
            }
            if (nodeIsCollection)
            {
                collection = node;
            }
            else if (collection == null)
            {
                return;
            }
            IEnumerable<XElement> elements = collection.Elements();

            var maxCols = 0;

            List<string> columnHeaders = new List<string>();
            /*** SortedList<display order, xml row> ***/
            SortedList<int, XElement> displayRows = new SortedList<int, XElement>();
            bool displayColOrderAttr = false;
            // Only the first element is checked for DisplayOrder, and the choice applies to every
            // row, so each later row must carry it too or reading its value below throws.
            if (elements.FirstOrDefault() != null && elements.FirstOrDefault().HasAttributes)
            {
                // Values were previously ordered may/may not be displayed on report!
                displayColOrderAttr = elements.FirstOrDefault().Attribute("DisplayOrder") != null;
            }
            foreach (XElement row in elements)
            {
                if (displayColOrderAttr)
                {
                    // The header list comes from the row with the most attributes, the earliest
                    // one on ties, and DisplayOrder is left out of both the count and the headers.
                    // A row with Id, Name and DisplayOrder gives two columns, Id and Name.
                    var rowCount = row.Attributes().Count() - 1;
                    if (rowCount > maxCols)
                    {
                        // minus 1 because we're not displaying DisplayOrder (internal attribute) in report!
                        maxCols = row.Attributes().Count() - 1;
                        columnHeaders.Clear();
                        foreach (XAttribute col in row.Attributes())
                        {
                            if (col.Name != "DisplayOrder")
                            {
                                columnHeaders.Add(col.Name.LocalName);
                            }
                        }
                    }
                }
                else // No DisplayOrder attribute!
                {
                    // Without DisplayOrder every attribute is a column. A row that adds no new
                    // width falls back to ColumnCount when it is present, so elements without
                    // attributes take ColumnCount as the column count and leave the header list
                    // empty.
                    if (row.Attributes().Count() > maxCols)
                    {
                        maxCols = row.Attributes().Count();
                        columnHeaders.Clear();
                        foreach (XAttribute col in row.Attributes())
                        {
                            columnHeaders.Add(col.Name.LocalName);
                        }
                    }
                    else if (columnCountAttribute != null)
                    {
                        maxCols = int.Parse(columnCountAttribute.Value);
                    }
                }
            }

            // With no columns found, the method returns before touching the field or the document.
            if (maxCols == 0)
            {
                return;
            }

            if (displayColOrderAttr)
            {
                // Display rows and available columns in specified order!
                foreach (XElement row in elements)
                {
                    // Rotate the loop... for each row!
                    var displayOrder = int.Parse(row.Attribute("DisplayOrder").Value);
                    // Duplicate orders are bumped to the next free key. Orders 2, 2 and 1 become
                    // keys 2, 3 and 1, so the rows print as third, first, second.
                    while (displayRows.ContainsKey(displayOrder))
                    {
                        displayOrder++;
                    }
                    displayRows.Add(displayOrder, row);
                }
            }

            //Insert the preceed and succeed text if defined.
            if (field.Name.Contains("PreceedText="))
            {
                // Border text goes in while the field still holds its text; the succeed position
                // is the field start plus the current text length, taken before that text is
                // cleared.
                InsertBorderText(BorderTextType.Preceed, new FieldInfo(field), textControl);
            }
            if (field.Name.Contains("SucceedText="))
            {
                InsertBorderText(BorderTextType.Succeed, new FieldInfo(field), textControl, field.Start + field.Text.Length);
            }

            field.Text = string.Empty;
            textControl.InputPosition = new InputPosition(field.Start);
            var tableFieldID = field.ID + 555;
            // Grid mode creates (count + 1) / 2 rows with integer division, so five elements make
            // three rows; header mode creates one row per element plus the header row.
            if (columnCountAttribute != null && columnHeaders.Count == 0)
            {
                textControl.Tables.Add((elements.Count() + 1) / 2, maxCols, tableFieldID);
            }
            else
            {
                textControl.Tables.Add(elements.Count() + 1, maxCols, tableFieldID);
            }

            var newTable = textControl.Tables.GetItem(tableFieldID);
            //Split the table evenly, leaving 20% of the width blank.
            int columnWidth = (int)(newTable.Columns.GetItem(1).Width * 0.8);
            // Every column gets 80% of the first column's initial width.
            for (int i = 1; i <= maxCols; i++)
            {
                newTable.Columns.GetItem(i).Width = columnWidth;
            }
            //Set Column Headers
            int rowCursor = 1;
            int colCursor = 1;
            // In grid mode the header list is empty, so no header row is written and filling
            // starts at row 1.
            foreach (string header in columnHeaders)
            {
                newTable.Cells.GetItem(1, colCursor).Text = header;
                newTable.Cells.GetItem(1, colCursor).CellFormat.BackColor = System.Drawing.Color.LightGray;
                colCursor++;
            }
            //Insert the row's text for each column.
            rowCursor = 2;

            // Rows are written in key order when DisplayOrder is used and in document order
            // otherwise; both paths start at row 2 and match cells to attributes by header name.
            if (displayColOrderAttr)
            {
                // Loop through columns in specified (DisplayOrder) order...
                foreach (XElement row in displayRows.Values)
                {
                    SetRowValues(textControl, row, columnHeaders, rowCursor, newTable);
                    rowCursor++;
                }
            }
            else if (columnCountAttribute != null && columnHeaders.Count == 0)
            {
                rowCursor = 1;
                colCursor = 1;
                // Values fill the table left to right and wrap to the next row once colCursor
                // passes maxCols. With ColumnCount 2 and five values, rows 1 and 2 hold two values
                // each and row 3 holds only the fifth.
                foreach (XElement column in elements)
                {
                    TableCell tc = newTable.Cells.GetItem(rowCursor, colCursor);
                    string colText = column.Value;

                    // replace marked strikethru column with actual strikethru formatting
                    // we are limited by only strikethru through all the values
                    if (colText != null && colText.Contains("<strikethru>") && colText.Contains("</strikethru>"))
                    {
                        colText = colText.Replace("<strikethru>", "").Replace("</strikethru>", "");
                        // The cell is selected so the strikeout applies to it before its text is
                        // set. Only values containing both markers are struck, and every
                        // occurrence of either marker is removed.
                        tc.Select();
                        textControl.Selection.Strikeout = true;
                    }

                    tc.Text = colText;
                    tc.CellFormat.LeftBorderWidth = 1;
                    tc.CellFormat.LeftBorderColor = tableBorder;
                    tc.CellFormat.RightBorderWidth = 1;
                    tc.CellFormat.RightBorderColor = tableBorder;
                    tc.CellFormat.TopBorderWidth = 1;
                    tc.CellFormat.TopBorderColor = tableBorder;
                    tc.CellFormat.BottomBorderWidth = 1;
                    tc.CellFormat.BottomBorderColor = tableBorder;
                    colCursor++;
                    if (colCursor > maxCols)
                    {
                        colCursor = 1;
                        rowCursor++;
                    }
                }
            }
            else
            {
                foreach (XElement row in elements)
                {
                    SetRowValues(textControl, row, columnHeaders, rowCursor, newTable);
                    rowCursor++;
                }
            }
            // The table counter is incremented once per collection table, after all cells are
            // filled.
            lastTableID++;
        }

        /// <summary>
        /// Fills one table row from a row element: the cell in column n takes the attribute named
        /// by the nth header. Every cell in the row gets borders; when the row lacks that
        /// attribute, the cell's text is left as it was.
        /// </summary>
        private void SetRowValues(ITextControl textControl, XElement row, List<string> columnHeaders, int rowCursor, Table newTable)
        {
            int colCursor = 1;
            foreach (string colHeader in columnHeaders)
            {
                TableCell tc = newTable.Cells.GetItem(rowCursor, colCursor);
                tc.CellFormat.LeftBorderWidth = 1;
                tc.CellFormat.LeftBorderColor = tableBorder;
                tc.CellFormat.RightBorderWidth = 1;
                tc.CellFormat.RightBorderColor = tableBorder;
                tc.CellFormat.TopBorderWidth = 1;
                tc.CellFormat.TopBorderColor = tableBorder;
                tc.CellFormat.BottomBorderWidth = 1;
                tc.CellFormat.BottomBorderColor = tableBorder;
                XAttribute val = row.Attribute(colHeader);
                if (val != null)
                {
                    string colVal = val.Value;

                    // replace marked strikethru column with actual strikethru formatting
                    // we are limited by only strikethru through all the values
                    if (colVal != null && colVal.Contains("<strikethru>") && colVal.Contains("</strikethru>"))
                    {
                        colVal = colVal.Replace("<strikethru>", "").Replace("</strikethru>", "");
                        tc.Select();
                        textControl.Selection.Strikeout = true;
                    }

                    if (colVal != null)
                    {
                        tc.Text = colVal;
                    }
                }
                colCursor++;
            }
        }

        /// <summary>
        /// Replaces the field with a two-column table with one row per child element and no header
        /// row: the left cell shows the element's Name attribute and the right cell its text value.
        /// Only preceed text is handled here; no succeed text is inserted.
        /// </summary>
        private void InsertNamedList(ITextControl textControl, XElement node, TextField field)
        {
            if (!node.HasElements)
            {
                return;
            }
            IEnumerable<XElement> elements = node.Elements();

            // When the field has preceed text, the field text is cleared before it is
            // inserted.
            if (field.Name.Contains("PreceedText="))
            {
                field.Text = string.Empty;
                InsertBorderText(BorderTextType.Preceed, new FieldInfo(field), textControl);
                // Moving input back to the field start after the preceed insert makes the table go
                // in at the field rather than where InsertBorderText left the selection.
                textControl.InputPosition = new InputPosition(field.Start);
            }
            else
            {
                field.Text = string.Empty;
                textControl.InputPosition = new InputPosition(field.Start);
            }
            // The offset keeps this table's ID apart from the tables InsertSingleTable and
            // InsertCollection build for the same field.
            var tableFieldID = field.ID + 777;
            textControl.Tables.Add(elements.Count(), 2, tableFieldID);

            var table = textControl.Tables.GetItem(tableFieldID);
            //Split the table evenly, leaving 20% of the width blank.
            int columnWidth = (int)(table.Columns.GetItem(1).Width * 0.8);
            for (int i = 1; i <= 2; i++)
            {
                table.Columns.GetItem(i).Width = columnWidth;
            }

            int rowCursor = 1;
            foreach (var element in elements)
            {
                var labelCell = table.Cells.GetItem(rowCursor, 1);
                var valueCell = table.Cells.GetItem(rowCursor, 2);

                labelCell.CellFormat.LeftBorderWidth = 1;
                labelCell.CellFormat.LeftBorderColor = tableBorder;
                labelCell.CellFormat.RightBorderWidth = 1;
                labelCell.CellFormat.RightBorderColor = tableBorder;
                labelCell.CellFormat.TopBorderWidth = 1;
                labelCell.CellFormat.TopBorderColor = tableBorder;
                labelCell.CellFormat.BottomBorderWidth = 1;
                labelCell.CellFormat.BottomBorderColor = tableBorder;

                valueCell.CellFormat.LeftBorderWidth = 1;
                valueCell.CellFormat.LeftBorderColor = tableBorder;
                valueCell.CellFormat.RightBorderWidth = 1;
                valueCell.CellFormat.RightBorderColor = tableBorder;
                valueCell.CellFormat.TopBorderWidth = 1;
                valueCell.CellFormat.TopBorderColor = tableBorder;
                valueCell.CellFormat.BottomBorderWidth = 1;
                valueCell.CellFormat.BottomBorderColor = tableBorder;

                //Define the cell text values.
                XAttribute name = element.Attribute("Name");
                if (name != null)
                {
                    labelCell.Text = name.Value;
                }
                // Value joins the text of the element and all its descendants, so nested markup
                // appears as plain text.
                valueCell.Text = element.Value;
                rowCursor++;
            }

            lastTableID++;
        }

        /// <summary>
        /// Assembles the RtfText children in a hidden scratch control of the same runtime type,
        /// saves the result as HTML and loads that HTML into the main control near the field. Plain
        /// entries become lines of text and encoded entries are loaded as HTML. Encoded entries
        /// that have a GraphicNoteUid become signature images combined with their ink data. Preceed
        /// and succeed text are inserted directly into the main control, not the scratch one.
        /// </summary>
        private void InsertRtfTextList(ITextControl textControl, XElement node, TextField field)
        {
            if (!node.HasElements)
            {
                return;
            }
            IEnumerable<XElement> rtfTexts = node.Elements("RtfText");
            string encoded;
            // The scratch control is created through its parameterless constructor and disposed at
            // the end of the block; the saved HTML is kept in encoded for use afterwards.
            using (ITextControl tempTextControl = (ITextControl)Activator.CreateInstance(textControl.GetType()))
            {
                tempTextControl.Create();
                // Only a non-server control gets the main control's size, view mode and font;
                // FontSize is in twentieths of a point, so 240 becomes a 12-point font.
                if (!tempTextControl.IsServerTextControl)
                {
                    tempTextControl.Size = textControl.Size;
                    tempTextControl.ViewMode = textControl.ViewMode;
                    tempTextControl.Visible = false;
                    tempTextControl.Font = new Font(textControl.Selection.FontName, textControl.Selection.FontSize / 20F);
                }

                tempTextControl.Select(0, 1);

                // Preceed text is added only when there is at least one RtfText entry; otherwise
                // the scratch control starts with a newline.
                if (field.Name.Contains("PreceedText=") && rtfTexts.Count() > 0)
                {
                    InsertBorderText(BorderTextType.Preceed, new FieldInfo(field), textControl);
                    tempTextControl.Select(tempTextControl.Text.Length - 1, 1);
                }
                else
                {
                    tempTextControl.Selection.Text = "\n";
                }


                foreach (XElement rtfText in rtfTexts)
                {
                    // Each entry is appended by selecting the last character before writing, and
                    // bold is switched off for it.
                    tempTextControl.Select(tempTextControl.Text.Length - 1, 1);
                    tempTextControl.Selection.Bold = false;
                    var guidAttribute = rtfText.Attribute("GraphicNoteUid");
                    var precedingTextAttribute = rtfText.Attribute("PrecedingText");
                    var encodedAttribute = rtfText.Attribute("Encoded");
                    var addendumParAttribute = rtfText.Attribute("AddendumParenthesis");

                    // PrecedingText and then AddendumParenthesis each add their own line before
                    // the entry's content.
                    if (precedingTextAttribute != null)
                    {
                        tempTextControl.Selection.Text = precedingTextAttribute.Value + "\n";
                        tempTextControl.Select(tempTextControl.Text.Length - 1, 1);
                    }
                    if (addendumParAttribute != null)
                    {
                        tempTextControl.Selection.Text = addendumParAttribute.Value + "\n";
                        tempTextControl.Select(tempTextControl.Text.Length - 1, 1);
                    }

                    // The Encoded flag is compared case-insensitively, so "True" also counts; any
                    // other value makes the entry plain text followed by a newline.
                    if (encodedAttribute != null && encodedAttribute.Value.ToLower() == "true")
                    {
                        //If this is not a digital signature...
                        if (guidAttribute == null)
                        {
                            //...Load the content as HTML.
                            tempTextControl.Selection.Load(rtfText.Value, StringStreamType.HTMLFormat);
                        }
                        else
                        {
                            //If we've made it here, this is a digitally signed graphic note.
                            //Obtain the image of the signature and combine it with the signana data.
                            //Conver the graphic note into a byte array.
                            byte[] inkValue = null;
                            Guid noteGuid = Guid.Empty;
                            string text = default(string);
                            // When GetInkFromRtf returns false, nothing is inserted for this
                            // entry. On success, the note is found by its GUID through
                            // localContext, and the combined image is converted to RTF and loaded
                            // at the selection; the image is disposed once it is loaded.
                            if (cyviRix.Framework.RTF.RTF.GetInkFromRtf(rtfText.Value, ref inkValue, ref noteGuid, ref text))
                            {
                                ListGraphicNote listGraphicNote = new ListGraphicNoteFactory(localContext).FindObject(noteGuid);

                                using (Image img = CombineImageAndInk(null, listGraphicNote, inkValue))
                                {
                                    string rtfString = ImageToRTFString(img);
                                    tempTextControl.Selection.Load(rtfString, StringStreamType.RichTextFormat);
                                }
                            }
                        }

                    }
                    else
                    {
                        tempTextControl.Selection.Text = rtfText.Value + "\n";
                    }
                }
                // A closing newline follows the last entry.
                tempTextControl.Select(tempTextControl.Text.Length - 1, 1);
                tempTextControl.Selection.Text = "\n";
                tempTextControl.Select(tempTextControl.Text.Length - 1, 1);
                // Succeed text is inserted into the main control on every call, even when there
                // are no RtfText entries.
                InsertBorderText(BorderTextType.Succeed, new FieldInfo(field), textControl);
                encoded = null;
                tempTextControl.Save(out encoded, StringStreamType.HTMLFormat);
            }
            // The load into the main control happens only after the scratch control is disposed,
            // using the HTML saved from it.
            textControl.Select(field.Start - 2, 1);
            textControl.Selection.Load(encoded, StringStreamType.HTMLFormat);
        }

        /// <summary>
        /// Method to iterate over a list of digital signatures and insert them to the document.
        /// </summary>
        /// <param name="textControl"></param>
        /// <param name="node"></param>
        /// <param name="field"></param>
        private void InsertSignatureList(ITextControl textControl, XElement node, TextField field)
        {
            // Nothing is inserted when the node has no children.
            if (!node.HasElements)
            {
                return;
            }

            // Each child element is handed to InsertField in document order, always with the same
            // target field.
            foreach (XElement eSignature in node.Elements())
            {
                this.InsertField(eSignature, field, textControl);
            }
        }

        /// <summary>
        /// Copies bold, font name, size, italic, strikeout and underline from container to output,
        /// one property at a time.
        /// </summary>
        private void ResetFontCharacteristics(Selection output, Selection container)
        {
            output.Bold = container.Bold;
            output.FontName = container.FontName;
            output.FontSize = container.FontSize;
            output.Italic = container.Italic;
            output.Strikeout = container.Strikeout;
            output.Underline = container.Underline;
        }

        /// <summary>
        /// Method to use when inserting the list of case modules to insert into the text control.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="field"></param>
        /// <param name="textControl"></param>
        private void InsertCaseModules(XElement node, TextField field, ITextControl textControl)
        {
            // Writes one line per child element into the field, with preceed text before it and
            // succeed text after it; with no children, not even border text is written. A module
            // with CaseName "A", Name "X" and CaseType "Y" gives "Case Name: A Type: X Y". Without
            // CaseName the line begins with " Type:", and a module with none of these attributes
            // still adds an empty line.
            if (!node.HasElements)
            {
                return;
            }

            //Define the field info object.
            FieldInfo fi = new FieldInfo(field);

            //Define the selection object.
            Selection sel = new Selection(field.Start, field.Length);

            //Obtain the list of case modules.
            IEnumerable<XElement> eCaseModules = node.Elements();

            //Insert the preceed test.
            this.InsertBorderText(BorderTextType.Preceed, fi, textControl);

            //Iterate over each of the case modules and insert in a row-based format (one row).
            StringBuilder list = new StringBuilder();
            foreach (XElement eCaseModule in eCaseModules)
            {
                var nameAttribute = eCaseModule.Attribute("Name");
                var caseNameAttribute = eCaseModule.Attribute("CaseName");
                var caseTypeAttribute = eCaseModule.Attribute("CaseType");
                var caseStatusAttribute = eCaseModule.Attribute("CaseStatus");

                if (caseNameAttribute != null)
                {
                    list.Append("Case Name: " + caseNameAttribute.Value);
                }
                // When both are present, Name and CaseType follow "Type:" with the name first;
                // either one alone is shown on its own.
                if (caseTypeAttribute != null && nameAttribute != null)
                {
                    list.Append(" Type: " + nameAttribute.Value + " " + caseTypeAttribute.Value);
                }
                else if (nameAttribute != null)
                {
                    list.Append(" Type: " + nameAttribute.Value);
                }
                else if (caseTypeAttribute != null)
                {
                    list.Append(" Type: " + caseTypeAttribute.Value);
                }
                list.Append("\n");
            }
            // The whole list goes to SetFieldText as one string that ends with a newline.
            this.SetFieldText(textControl, field, list.ToString());

            //Insert the succeed test.
            this.InsertBorderText(BorderTextType.Succeed, fi, textControl);
        }

        /// <summary>
        /// Writes the field's unescaped DefaultText parameter just before the field, styled by the
        /// "DefaultFont..." parameters, the same names GetBorderTextFormat reads for the Default
        /// type. Bold, italic and underline are only ever switched on here, and sizes are points
        /// times 20. Nothing is written when no default text results.
        /// </summary>
        private void InsertDefault(TextField field, ITextControl textControl)
        {
            FieldInfo fi = new FieldInfo(field);

            string defaultText = XmlLib.Unescape(XUtil.GetAttributeValue(fi.Parameters, "DefaultText"));
            //DueDate is a special case where we put back the date if no due date was given.
            if (string.IsNullOrEmpty(defaultText) && field.Name.StartsWith("Statement Derived Data.DueDate"))
            {
                defaultText = "Due Upon Receipt";
            }
            if (string.IsNullOrEmpty(defaultText))
            {
                return;
            }
            // A zero-length selection one position before the field start becomes the control's
            // selection before its font and text are set.
            Selection selection = new Selection(field.Start - 1, 0);
            textControl.Selection = selection;
            string fontName = XUtil.GetAttributeValue(fi.Parameters, "DefaultFontName");
            int fontSize = (int)XUtil.GetAttributeValue(fi.Parameters, "DefaultFontSize", 0D);
            if (XUtil.GetAttributeValue(fi.Parameters, "DefaultFontBold", false))
            {
                selection.Bold = true;
            }
            if (XUtil.GetAttributeValue(fi.Parameters, "DefaultFontItalic", false))
            {
                selection.Italic = true;
            }
            if (XUtil.GetAttributeValue(fi.Parameters, "DefaultFontUnderline", false))
            {
                selection.Underline = FontUnderlineStyle.Doubled;
            }
            if (!string.IsNullOrEmpty(fontName))
            {
                selection.FontName = fontName;
            }
            if (fontSize > 0)
            {
                selection.FontSize = fontSize * 20;
            }

            selection.Text = XmlLib.Unescape(defaultText);
        }

        /// <summary>
        /// Method to determine whether the text of the line sufficiently barren of other characters.
        /// </summary>
        /// <param name="line">Line object to compare.</param>
        /// <param name="field">Field object for comparison</param>
        /// <returns>True if text is empty white space or the field text.</returns>
        private bool LineOnlyContainsField(Line line, TextField field)
        {
            // Returns true when what RemoveCharacters leaves of the line text, after taking out
            // the field's text, is empty or only whitespace.
            string lineWithoutField = line.Text;
            lineWithoutField = lineWithoutField.RemoveCharacters(field.Text);

            return string.IsNullOrWhiteSpace(lineWithoutField);
        }

        /// <summary>
        /// Method to determine whether the field defines a border text type.
        /// </summary>
        /// <param name="borderTextType">Type of border text to evaluate.</param>
        /// <param name="fi">Field information object.</param>
        /// <returns>True if the field defines the border text type.</returns>
        private bool BorderTextTypeDefined(BorderTextType borderTextType, FieldInfo fi)
        {
            // Uses the same "{Type}Text" lookup as InsertBorderText, so a true result means
            // InsertBorderText would write something for that type; for Default the parameter is
            // "DefaultText".
            string borderText = XUtil.GetAttributeValue(fi.Parameters, borderTextType.ToString() + "Text");
            return !string.IsNullOrEmpty(borderText);
        }

        /// <summary>
        /// Loads the node's HTML at the end of the field, after removing attachment links and
        /// wrapping the fragment in a minimal HTML document. With no content, only DefaultText is
        /// written, if it is defined. With content, succeed text is written before the HTML and
        /// preceed text after it, each aimed at field.Start + field.Length, and the selection
        /// returns there after every insert. The field's text is cleared last.
        /// </summary>
        private void InsertHTMLContent(XElement node, TextField field, ITextControl textControl)
        {
            var fi = new FieldInfo(field);

            textControl.Select(field.Start + field.Length, 0);

            string content = node.Value;
            bool hasContent = !string.IsNullOrEmpty(node.Value);

            // Insert Default Text if present and no content
            bool insertDefaultText = !hasContent && BorderTextTypeDefined(BorderTextType.Default, fi);
            if (insertDefaultText)
            {
                InsertBorderTextInSelection(BorderTextType.Default, fi, textControl.Selection);
                // Newline insert seems to remove selection conditional formatting
                textControl.Select(field.Start + field.Length, 0);
            }

            // Insert Succeed Text if content found
            if (hasContent)
            {
                InsertBorderTextInSelection(BorderTextType.Succeed, fi, textControl.Selection);
                // Newline insert seems to remove selection conditional formatting
                textControl.Select(field.Start + field.Length, 0);
            }

            // Remove attachments
            while (content.Contains("cyviRix.FNC.OpenAttachment"))
            {
                // Each pass cuts one attachment link, from the anchor's opening text through
                // "Attachment Item</a>". The end search starts 47 characters on, the length of
                // that opening text, and the cut ends 19 characters past the end match, the length
                // of "Attachment Item</a>". "x<a href='#'
                // onclick='cyviRix.FNC.OpenAttachment(5)'>Attachment Item</a>y" becomes "xy".
                int startAttachment = content.IndexOf("<a href='#' onclick='cyviRix.FNC.OpenAttachment");

                if (startAttachment >= 0)
                {
                    int endAttachment = content.IndexOf("Attachment Item</a>", startAttachment + 47);
                    if (endAttachment >= 0)
                    {
                        content = content.Substring(0, startAttachment) + content.Substring(endAttachment + 19);
                    }
                    else
                    {
                        // Leaving the loop when either marker is missing keeps it from repeating
                        // forever on content that still mentions the function in another form.
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
            // The fragment is wrapped in a complete HTML 4.0 document, titled "scrap", before
            // loading.
            content = "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">" +
                      "<html>" +
                      "<head><title>scrap</title>" +
                      "</head>" +
                      "<body>" +
                      content +
                      "</body></html>";

            // The HTML replaces the current selection, which is the zero-length point at the field
            // end.
            textControl.Selection.Load(content, StringStreamType.HTMLFormat);
            textControl.Select(field.Start + field.Length, 0);

            // Insert Preceded Text after Content if Content found
            if (hasContent)
            {
                InsertBorderTextInSelection(BorderTextType.Preceed, fi, textControl.Selection);
                // Newline insert seems to remove selection conditional formatting
                textControl.Select(field.Start + field.Length, 0);
            }
            
            // The field's own text is cleared only after all surrounding text has been placed.
            field.Text = string.Empty;
        }

        /// <summary>
        /// Inserts the "{Type}Text" parameter for the given type, styled by the matching font
        /// parameters, and returns false without changing anything when that text is missing or
        /// empty. A selectionStart of int.MinValue means no position was given. Preceed text then
        /// goes at field.Start - 1 and succeed text at field.Start + field.Length - 1, and outside
        /// the header any other type throws NotImplementedException.
        /// </summary>
        private bool InsertBorderText(BorderTextType borderTextType, FieldInfo fi, ITextControl textControl, int selectionStart = int.MinValue)
        {
            string productText = XUtil.GetAttributeValue(fi.Parameters, borderTextType + "Text");
            if (string.IsNullOrEmpty(productText))
            {
                return false;
            }

            int actualSelectionStart = selectionStart;
            if (actualSelectionStart == int.MinValue)
            {
                // A field at 50 with length 10 puts preceed text at 49 and succeed text at 59.
                actualSelectionStart = borderTextType == BorderTextType.Succeed ? fi.Field.Start + fi.Field.Length - 1
                                     : borderTextType == BorderTextType.Preceed ? fi.Field.Start - 1
                                     : -1;
            }

            Selection selection;
            // When processingHeader is set, a header is added and the text goes into the header's
            // selection; a type other than Preceed or Succeed uses that selection as it is.
            // Otherwise the control's selection and input position move to the computed point,
            // with input placed outside the text field.
            if (processingHeader)
            {
                var hfCollection = textControl.HeadersAndFooters;
                hfCollection.Add(HeaderFooterType.Header);
                var hf = hfCollection.GetItem(HeaderFooterType.Header);

                if (borderTextType == BorderTextType.Preceed)
                {
                    hf.Selection = new Selection(actualSelectionStart, 0);
                }
                else if (borderTextType == BorderTextType.Succeed)
                {
                    hf.Selection = new Selection(actualSelectionStart, 0);
                }
                selection = hf.Selection;
            }
            else
            {
                if (borderTextType == BorderTextType.Preceed)
                {
                    selection = new Selection(actualSelectionStart, 0);
                }
                else if (borderTextType == BorderTextType.Succeed)
                {
                    selection = new Selection(actualSelectionStart, 0);
                }
                else
                {
                    throw new NotImplementedException("This shouldn't be hit unless more text types were added without implementation.");
                }
                textControl.Selection = selection;
                textControl.InputPosition = new InputPosition(selection.Start, TextFieldPosition.OutsideTextField);
            }

            string fontName = XUtil.GetAttributeValue(fi.Parameters, borderTextType + "FontName");
            // The size is truncated to whole points and stored in twentieths, so 11 becomes 220;
            // bold and italic are always set, underline only when true.
            int fontSize = (int)XUtil.GetAttributeValue(fi.Parameters, borderTextType + "FontSize", 0D);
            selection.Bold = XUtil.GetAttributeValue(fi.Parameters, borderTextType + "FontBold", false);
            selection.Italic = XUtil.GetAttributeValue(fi.Parameters, borderTextType + "FontItalic", false);
            if (XUtil.GetAttributeValue(fi.Parameters, borderTextType + "FontUnderline", false))
            {
                selection.Underline = FontUnderlineStyle.Doubled;
            }

            if (!string.IsNullOrEmpty(fontName))
            {
                selection.FontName = fontName;
            }
            if (fontSize > 0)
            {
                selection.FontSize = fontSize * 20;
            }

            if (!string.IsNullOrEmpty(productText))
            {
                // With Newline set, a newline is appended to the text, or placed in front of it
                // when the NewlineBeforeLeadingText parameter is also true; "Note:" becomes
                // "Note:\n" or "\nNote:". The result is unescaped before insertion.
                var addingNewline = XUtil.GetAttributeValue(fi.Parameters, "Newline", false);
                if (addingNewline)
                {
                    bool addNewLineBeforeLeadingText = XUtil.GetAttributeValue(fi.Parameters, NewlineBeforeLeadingText, false);
                    selection.Text = XmlLib.Unescape(addNewLineBeforeLeadingText ? ("\n" + productText) : (productText + "\n"));
                }
                else
                {
                    selection.Text = XmlLib.Unescape(productText);
                }
            }

            // True tells the caller that border text was written.
            return true;
        }
    }
}
