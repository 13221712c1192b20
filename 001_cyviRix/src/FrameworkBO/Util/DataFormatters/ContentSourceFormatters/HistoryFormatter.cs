/*
 * Turns patient history data into XML content through the inherited _writer, and also builds
 * plain-text summaries in StringBuilders supplied by the caller. FormatUserDedfinedHistory sends a
 * history group to one of two layouts. FormatObservationHistory lays out observation values with
 * one column per observation order. FormatHistoryDefault filters and orders question rows, groups
 * them by PatientHistoryUid, and writes a list plus one of three table layouts. The other public
 * methods write address, implantable-device and immunization tables through the base class's
 * FormatTable, using the shared date-format and width fields.
 */
using cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters.Comparers;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;

namespace FrameworkBO.Util.DataFormatters.ContentSourceFormatters
{
    /// <summary>
    /// Adds history layouts on top of ContentSourceFormatterBase, which supplies the _writer, the
    /// _prefix and the format, separator and width fields used below.
    /// </summary>
    public class HistoryFormatter : ContentSourceFormatterBase
    {
        /// <summary>
        /// Passes the formatter settings straight to the base class; this class declares no fields
        /// of its own.
        /// </summary>
        public HistoryFormatter(FormatterInfoDto formatterInfoDto)
            : base(formatterInfoDto)
        {
        }

        /// <summary>
        /// Forwards unchanged to the base implementation, so callers can use the attribute form
        /// through this type.
        /// </summary>
        public void FormatElementWithAttributes(string elementName, string elementValue,
            List<KeyValuePair<string, string>> attributes, bool includePrefix)
        {
            base.FormatElementWithAttributes(elementName, elementValue, attributes, includePrefix);
        }

        /// <summary>
        /// Forwards unchanged to the base two-argument implementation.
        /// </summary>
        public void FormatElementNoPrefix(string elementName, string elementValue)
        {
            base.FormatElementNoPrefix(elementName, elementValue);
        }

        /// <summary>
        /// Observation-type groups are sent to the date-column observation layout. Every other
        /// type goes through FormatHistoryDefault. A group that is not found locally writes
        /// nothing.
        /// </summary>
        public void FormatUserDedfinedHistory(ObjectContext objectContext, Guid userDefHistoryUid,
            StringBuilder userDefinedHistory, StringBuilder userDefinedHistoryList,
            Guid patientUid, DateTime asOfDate)
        {
            ListHistoryGroup lhg = objectContext.GetLocalObject<ListHistoryGroup>(userDefHistoryUid);
            // When the group is null, lhg?.DisplayTypeID is a null int?, which never equals the
            // Observation value, so control falls through to the null check below.
            if (lhg?.DisplayTypeID == (int) UserDefinedHistoryTypes.Observation)
            {
                FormatObservationHistory(lhg, userDefinedHistory, userDefinedHistoryList, patientUid);
            }
            else if (lhg != null)
            {
                FormatHistoryDefault(lhg, userDefinedHistory, userDefinedHistoryList, asOfDate);
            }
        }

        /// <summary>
        /// Builds one UserDefinedHistory element for the group. It loads the group's
        /// ViewPatientHistory rows from the local context and keeps those active on asOfDate, then
        /// orders them. It writes a bold group title and one text line per patient history into
        /// both builders, then a flat list of those lines and a single table. Nothing goes to the
        /// builders or the XML when no row survives the filters.
        /// </summary>
        public void FormatHistoryDefault(ListHistoryGroup lhg, StringBuilder userDefinedHistory,
            StringBuilder userDefinedHistoryList, DateTime asOfDate)
        {
            // Holds one ArrayList of text entries per patient history; these are flattened later
            // into the element's list.
            var udhCurrentTable =
                new List<ArrayList>();
            // Holds one generic-table row per patient history, built from colsForTable each time
            // the patient history changes.
            var udhTablesAccumulated = new List<List<string>>();
            // Holds the column headers for the generic table, taken once from the first patient
            // history's question names.
            List<string> udhTableHeadersList = new List<string>();
            // Procedure-history groups get the Description/Performed/Notes/Recorded Date table.
            // They are recognized either by class type or by an exact match on the ResultsAQN type
            // name.
            bool showNotesColumn = lhg.ClassTypeID == (int) cyviRix.Prm.BusinessObject.UControl.Control_ID_Types.PatientProcedureHistory 
                                   || lhg.ResultsAQN ==
                                   "cyviRix.Prm.Client.UI.PrmGeneralControls.FNC.ControlPatientProcdureHxTab";
            // Checked only when the notes table is off, so the two special tables never both
            // apply; a DisplayTypeID of 1 selects the Question/Answer/Notes table.
            bool showDisplayTypeList = false;
            if (!showNotesColumn)
            {
                showDisplayTypeList = lhg.DisplayTypeID == 1;
            }

            // Fetches only objects already in the local context whose HistoryGroupUid matches the
            // group's GUID.
            Qualifier qualifier = Qualifier.Format("HistoryGroupUid = '" + lhg.HistoryGroupUid.ToString() + "'");
            FetchSpecification fetchSpec = new FetchSpecification(typeof(ViewPatientHistory));
            fetchSpec.Qualifier = qualifier;
            var locallist = (IEntityObjectList<ViewPatientHistory>) lhg.Context.GetLocalObjects(fetchSpec);
            // The comparer sort runs first, so FilterInvalidAnswerRows, which keeps groups in
            // first-appearance order, works on rows in this order.
            locallist.Sort(new ViewPatientHistoryComparerLinear(lhg.Context));
            // A row is kept when it became active on or before asOfDate and either has no inactive
            // date or becomes inactive on or after asOfDate. For example, a row active from day 5
            // and inactive from day 10 is still kept when asOfDate is day 10.
            List<ViewPatientHistory> userDHDataList = FilterInvalidAnswerRows(locallist).Where(x =>
                    x.ActiveDate <= asOfDate
                    &&
                    (x.InactiveDate == (NeoDate) default(DateTime?) || x.InactiveDate >= asOfDate))
                .ToList();

            if (userDHDataList != null && userDHDataList.Count > 0)
            {
                // True when the rows look like one question per patient history. In that case the
                // whole list is ordered by question display order; otherwise rows are ordered by
                // creation time, with display order breaking ties.
                bool sortByDisplayOrder = AnalyzeUserDefHistoryForTabs(userDHDataList);
                if (sortByDisplayOrder)
                {
                    // Rows with no display order get -1 and so come first; OrderBy is stable, so
                    // ties keep the comparer's order.
                    userDHDataList = userDHDataList.OrderBy(x =>
                    {
                        if (x.QuestionDisplayOrderNull == null)
                        {
                            return -1;
                        }

                        return x.QuestionDisplayOrder;
                    }).ToList();
                }
                else
                {
                    // Creation time groups each saved history together; within one creation time,
                    // rows without a display order again sort first.
                    userDHDataList = userDHDataList.OrderBy(x => x.OriginCreateTime).ThenBy((x) =>
                    {
                        if (x.QuestionDisplayOrderNull == null)
                        {
                            return -1;
                        }

                        return x.QuestionDisplayOrder;
                    }).ToList();
                }

                // In display-order mode every text entry is prefixed with tableSeparator;
                // otherwise entries get no prefix.
                string useSemicolon = sortByDisplayOrder ? tableSeparator : "";
                // The group title comes from the first sorted row and goes into both builders
                // before any entries.
                userDefinedHistory.Append(boldStart);
                userDefinedHistory.Append(userDHDataList[0].HistoryGroup);
                userDefinedHistory.Append("</bold><newline/>");
                userDefinedHistoryList.Append(boldStart);
                userDefinedHistoryList.Append(userDHDataList[0].HistoryGroup);
                userDefinedHistoryList.Append("</bold><newline/>");

                // accumulate names and answers, which can have multiple rows
                ArrayList accumulatedRow = new ArrayList();
                // Starts as Guid.Empty, so the first row always counts as a switch to a new
                // patient history.
                Guid currentPatientHistoryUid = Guid.Empty;
                List<List<string>> colsForTable = new List<List<string>>();
                List<List<string>> rowsForTableNotes = new List<List<string>>();
                List<List<string>> rowsForTableList = new List<List<string>>();
                foreach (ViewPatientHistory uDHTableRow in userDHDataList)
                {
                    // A change of uid closes the previous history. For rows A1, A2, B1: at A1
                    // nothing is flushed and an empty table row is added. At B1, A's two text
                    // entries are written, the headers become the question names of A1 and A2, and
                    // A's answers become one table row.
                    if (currentPatientHistoryUid != uDHTableRow.PatientHistoryUid)
                    {
                        // row switch so finish accumulating strings
                        if (accumulatedRow.Count > 0)
                        {
                            // The main builder gets the entries joined by semicolons and the list
                            // builder gets one entry per line. The ArrayList is then stored for
                            // the XML list and replaced rather than cleared, since udhCurrentTable
                            // holds a reference to it.
                            userDefinedHistory.Append(SemicolonSeparatedList(accumulatedRow));
                            userDefinedHistoryList.Append(NewLineSeparatedList(accumulatedRow));
                            userDefinedHistory.Append(newlineInXml);
                            userDefinedHistoryList.Append(newlineInXml);
                            udhCurrentTable.Add(accumulatedRow);
                            accumulatedRow = new ArrayList();
                        }

                        currentPatientHistoryUid = uDHTableRow.PatientHistoryUid;

                        if (udhTableHeadersList.Count == 0)
                        {
                            // Runs until headers exist. On the first switch colsForTable is empty,
                            // so nothing is added; on the second it holds the first history's
                            // rows, which fixes the headers from that history.
                            GetHeadersForUDHTable(colsForTable, udhTableHeadersList);
                        }

                        // On the first row this adds an empty list, which the generic table loop
                        // later skips because it has no cells.
                        udhTablesAccumulated.Add(AccumulateUDHColumns(colsForTable));
                        colsForTable.Clear();
                    }

                    // Each row adds its eight label/value cells; AccumulateUDHColumns decides
                    // which of them reach the table.
                    colsForTable.Add(FormatUserDefHistoryTableRow(uDHTableRow));

                    // Find the appropriate PatientProcedureHistory when the item came
                    // from a PatientProcedureHistory.
                    var patientProcedureHistory = lhg.Context
                        .GetLocalObject<PatientProcedureHistory>(uDHTableRow.PatientHistoryUid);
                    // The Performed text uses the procedure's Answer first, then its FuzzyDate,
                    // then its raw Value. It stays empty when the PatientHistoryUid does not load
                    // as a local PatientProcedureHistory.
                    string performTimeFrameValue = "";
                    if (patientProcedureHistory != null)
                    {
                        if (patientProcedureHistory.PerformTimeFrame.Answer != null)
                        {
                            performTimeFrameValue = patientProcedureHistory.PerformTimeFrame.Answer;
                        }
                        else if (patientProcedureHistory.PerformTimeFrame.FuzzyDate != null)
                        {
                            performTimeFrameValue = patientProcedureHistory.PerformTimeFrame.FuzzyDate.ToString();
                        }
                        else
                        {
                            performTimeFrameValue = patientProcedureHistory.PerformTimeFrame.Value;
                        }
                    }

                    bool hasQuestion = !string.IsNullOrEmpty(uDHTableRow.QuestionName);
                    bool hasAnswer = !string.IsNullOrEmpty(uDHTableRow.AnswerName);
                    bool hasNotes = !string.IsNullOrEmpty(uDHTableRow.Notes);
                    // The entry text is the question and answer joined by ': ', or whichever of
                    // the two exists. Then comes ' Performed: ' plus the time frame when present,
                    // then a space and the notes. For example, question Smoker, answer Yes, no
                    // time frame and notes Daily give 'Smoker: Yes Daily'. A row with neither
                    // question nor answer adds no entry, even if it has notes.
                    if (hasQuestion && hasAnswer)
                    {
                        if (hasNotes)
                            accumulatedRow.Add(useSemicolon + uDHTableRow.QuestionName + ": " + uDHTableRow.AnswerName +
                                               (String.IsNullOrEmpty(performTimeFrameValue)
                                                   ? ""
                                                   : " Performed: " + performTimeFrameValue) +
                                               " " + uDHTableRow.Notes);
                        else
                            accumulatedRow.Add(useSemicolon + uDHTableRow.QuestionName + ": " +
                                               uDHTableRow.AnswerName +
                                               (string.IsNullOrEmpty(performTimeFrameValue)
                                                   ? ""
                                                   : " Performed: " + performTimeFrameValue));
                    }
                    else if (hasQuestion)
                    {
                        if (hasNotes)
                            accumulatedRow.Add(useSemicolon + uDHTableRow.QuestionName +
                                               (string.IsNullOrEmpty(performTimeFrameValue)
                                                   ? ""
                                                   : " Performed: " + performTimeFrameValue) + " " +
                                               uDHTableRow.Notes);
                        else
                            accumulatedRow.Add(useSemicolon + uDHTableRow.QuestionName +
                                               (string.IsNullOrEmpty(performTimeFrameValue)
                                                   ? ""
                                                   : " Performed: " + performTimeFrameValue));
                    }
                    else if (hasAnswer)
                    {
                        if (hasNotes)
                            accumulatedRow.Add(useSemicolon + uDHTableRow.AnswerName +
                                               (string.IsNullOrEmpty(performTimeFrameValue)
                                                   ? ""
                                                   : " Performed: " + performTimeFrameValue) + " " + uDHTableRow.Notes);
                        else
                            accumulatedRow.Add(useSemicolon + uDHTableRow.AnswerName +
                                               (string.IsNullOrEmpty(performTimeFrameValue)
                                                   ? ""
                                                   : " Performed: " + performTimeFrameValue));
                    }

                    // Special-table rows are collected per ViewPatientHistory row, not per patient
                    // history. Missing values become a single space, so every cell has content;
                    // the performed cell always gets a trailing space.
                    if (showNotesColumn)
                    {
                        var rowForTableNotes = new List<string>
                        {
                            string.IsNullOrEmpty(uDHTableRow.QuestionName) ? " " : uDHTableRow.QuestionName,
                            performTimeFrameValue + " ",
                            string.IsNullOrEmpty(uDHTableRow.Notes) ? " " : uDHTableRow.Notes,
                            uDHTableRow.OriginCreateTimeNull == null
                                ? " "
                                : uDHTableRow.OriginCreateTime.ToString(dateFormatNumbers)
                        };
                        rowsForTableNotes.Add(rowForTableNotes);
                    }
                    else if (showDisplayTypeList)
                    {
                        // Same as the notes row, except that the second cell holds the answer
                        // instead of the performed time frame.
                        var rowForTableList = new List<string>
                        {
                            string.IsNullOrEmpty(uDHTableRow.QuestionName) ? " " : uDHTableRow.QuestionName,
                            string.IsNullOrEmpty(uDHTableRow.AnswerName) ? " " : uDHTableRow.AnswerName,
                            string.IsNullOrEmpty(uDHTableRow.Notes) ? " " : uDHTableRow.Notes,
                            uDHTableRow.OriginCreateTimeNull == null
                                ? " "
                                : uDHTableRow.OriginCreateTime.ToString(dateFormatNumbers)
                        };
                        rowsForTableList.Add(rowForTableList);
                    }
                }

                // Flushes the last patient history, since no later switch closed it. No newline is
                // added here; the newline after the loop ends the text. Its table row, and for a
                // single-history group the headers, are built only when that history produced text
                // entries.
                if (accumulatedRow.Count > 0)
                {
                    userDefinedHistory.Append(SemicolonSeparatedList(accumulatedRow));
                    userDefinedHistoryList.Append(NewLineSeparatedList(accumulatedRow));
                    udhCurrentTable.Add(accumulatedRow);
                    accumulatedRow = new ArrayList();
                    if (udhTableHeadersList.Count == 0)
                    {
                        GetHeadersForUDHTable(colsForTable, udhTableHeadersList);
                    }

                    udhTablesAccumulated.Add(AccumulateUDHColumns(colsForTable));
                    colsForTable.Clear();
                }

                // Both builders end the group with a newline.
                userDefinedHistory.Append(newlineInXml);
                userDefinedHistoryList.Append(newlineInXml);
                // '&' is replaced by 'And' before the name goes through
                // MakeValidXMLNameRemoveSpaces. The element opened here is closed at the end of
                // this method.
                string fixedName = lhg.Name.Replace("&", "And");
                _writer.WriteStartElement(_prefix + "UserDefinedHistory" +
                                          MakeValidXMLNameRemoveSpaces(fixedName));
                // Writes every text entry of every patient history as one flat list, in history
                // order.
                FormatElementList(udhCurrentTable.SelectMany(x => x.ToArray()).ToList());
                // One table is written, chosen in this order: the notes table, then the
                // question/answer table, then the generic table.
                if (showNotesColumn && rowsForTableNotes.Count > 0)
                {
                    _writer.WriteStartElement("Table");
                    List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
                    // Each header is written as its own Header element with name and width
                    // attributes. The list is cleared so the next call starts empty.
                    AddNameWidthTableHeaders(headers, "Description", tableWidth);
                    FormatElementNoPrefix("Header", "", headers);
                    headers.Clear();
                    AddNameWidthTableHeaders(headers, "Performed", tableWidth);
                    FormatElementNoPrefix("Header", "", headers);
                    headers.Clear();
                    AddNameWidthTableHeaders(headers, "Notes", tableWidth);
                    FormatElementNoPrefix("Header", "", headers);
                    headers.Clear();
                    AddNameWidthTableHeaders(headers, "Recorded Date", tableWidth);
                    FormatElementNoPrefix("Header", "", headers);
                    headers.Clear();
                    // Each collected row becomes a Row element with one Column per cell, in the
                    // order the cells were added.
                    foreach (List<string> rowStringsForTable in rowsForTableNotes)
                    {
                        if (rowStringsForTable.Count > 0)
                        {
                            _writer.WriteStartElement("Row");
                            foreach (string cell in rowStringsForTable)
                            {
                                FormatElementNoPrefix("Column", cell);
                            }

                            _writer.WriteEndElement();
                        }
                    }

                    _writer.WriteEndElement();
                }
                else if (showDisplayTypeList && rowsForTableList.Count > 0)
                {
                    _writer.WriteStartElement("Table");
                    List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
                    AddNameWidthTableHeaders(headers, "Question", tableWidth);
                    FormatElementNoPrefix("Header", "", headers);
                    headers.Clear();
                    AddNameWidthTableHeaders(headers, "Answer", tableWidth);
                    FormatElementNoPrefix("Header", "", headers);
                    headers.Clear();
                    AddNameWidthTableHeaders(headers, "Notes", tableWidth);
                    FormatElementNoPrefix("Header", "", headers);
                    headers.Clear();
                    AddNameWidthTableHeaders(headers, "Recorded Date", tableWidth);
                    FormatElementNoPrefix("Header", "", headers);
                    foreach (List<string> rowStringsForTable in rowsForTableList)
                    {
                        if (rowStringsForTable.Count > 0)
                        {
                            _writer.WriteStartElement("Row");
                            foreach (string cell in rowStringsForTable)
                            {
                                FormatElementNoPrefix("Column", cell);
                            }

                            _writer.WriteEndElement();
                        }
                    }

                    _writer.WriteEndElement();
                }
                else if (udhTablesAccumulated.Count > 0)
                {
                    // The headers are the first patient history's question names. Each row holds
                    // one history's answers, with notes appended, in that history's row order.
                    _writer.WriteStartElement("Table");
                    List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
                    foreach (string uDHTableHeaderString in udhTableHeadersList)
                    {
                        AddNameWidthTableHeaders(headers, uDHTableHeaderString, tableWidth);
                        FormatElementNoPrefix("Header", "", headers);
                        headers.Clear();
                    }

                    // The Count check skips the empty entry added on the first switch.
                    foreach (List<string> rowStringsForTable in udhTablesAccumulated)
                    {
                        if (rowStringsForTable.Count > 0)
                        {
                            _writer.WriteStartElement("Row");
                            foreach (string cell in rowStringsForTable)
                            {
                                FormatElementNoPrefix("Column", cell);
                            }

                            _writer.WriteEndElement();
                        }
                    }

                    _writer.WriteEndElement();
                }

                // Closes the UserDefinedHistory element.
                _writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Lays out one patient's observation values in two parts. First, a List element gives each
        /// observation order's perform date followed by its tab-indented 'item: value' entries.
        /// Then a Table has one column per order and one row per observation item. The method
        /// returns false and writes nothing when the group has no ObservationDefaultSetting or is
        /// not the Observation display type; otherwise it returns true.
        /// </summary>
        public bool FormatObservationHistory(ListHistoryGroup lhg, StringBuilder userDefinedHistory,
            StringBuilder userDefinedHistoryList, Guid patientUid)
        {
            if (lhg?.ObservationDefaultSetting == null || lhg.DisplayTypeID != (int) UserDefinedHistoryTypes.Observation)
            {
                return false;
            }

            ListObservationDefaultSetting lods = lhg.ObservationDefaultSetting;
            ListObservationCustomUser locu = lods.ObservationCustomUser;
            // no need to filter, this list only contains items for the relevant ListObservationDefaultSetting
            List<RelObservationCustomUser> rocuList = locu.RelObservationCustomUserObservationCustomUser.ToList();
            // this list contains ListObservationItems used to pair with ObservationValues   
            var listTables = rocuList.Select(o => o.ObservationItem).ToList();
            // this list contains pertinent ObservationValues
            //       note the IGroupings are joined in to just a single result of pairs
            //       where the ObservationItem is in the ListObservationItemList
            //       and the ObservationValue is for the correct Patient
            List<ObservationValue> ovs = listTables
                .Select(o => o.ObservationValueObservationItem.ToList()
                    .Where(value => value.ObservationOrder.PatientUid == patientUid)).SelectMany(l => l).ToList();

            // Only a newline goes into the builders; the observation values themselves appear only
            // in the XML.
            userDefinedHistory.Append(newlineInXml);
            userDefinedHistoryList.Append(newlineInXml);
            string fixedName = lhg.Name.Replace("&", "And");
            _writer.WriteStartElement(_prefix + "UserDefinedHistory" +
                                      MakeValidXMLNameRemoveSpaces(fixedName));
            //   when grouped By ObservationOrderUid then sorted by ObservationOrder PerfromDate
            var groups = ovs.GroupBy(o => o.ObservationOrderUid)
                .OrderByDescending(r => r.First().ObservationOrder.PerformDate).ToList();
            // Groups are ordered newest perform date first, judged by each group's first value,
            // and this same order sets the table's date columns.
            _writer.WriteStartElement("List");
            foreach (var group in groups)
            {
                var valueArray = group.ToArray();
                if (valueArray.Any())
                {
                    // the value table's date comes before its values
                    FormatElementNoPrefix("Item", valueArray.First().ObservationOrder.PerformDate.ToShortDateString());
                    foreach (var value in valueArray)
                    {
                        // group.Key is the ObservationOrderUid
                        FormatElementNoPrefix("Item", "\t" + value.ObservationItem.Name + ": " + value.ObservationValue);
                    }
                }
            }

            // Closes List; the Table that follows sits inside the same UserDefinedHistory element.
            _writer.WriteEndElement();

            // 2nd half of the format table
            _writer.WriteStartElement("Table");
            // col stores the ObservationOrder GUIDs of the groups, one per date column
            var col = new List<Guid>();
            // colsListData holds the header attributes passed to FormatElementNoPrefix
            var colsListData = new List<KeyValuePair<string, string>>();
            // this adds the table name as the initial column
            AddNameWidthTableHeaders(colsListData, tableName, tableWidth);
            // write the header
            FormatElementNoPrefix("Header", "", colsListData);
            // clear the list before adding the date headers
            colsListData.Clear();
            // Each order adds one date header and its ObservationOrderUid in the same step, so the
            // n-th GUID in col matches the n-th date column.
            foreach (var grouped in groups)
            {
                // add the dates of each value table as a new column using the group's "First()" item
                AddNameWidthTableHeaders(colsListData, grouped.First().ObservationOrder.PerformDate.ToShortDateString(),
                    tableWidth);
                // add the GUID of its value table to the list for iterating through in the nested foreach loops
                col.Add(grouped.First().ObservationOrder.ObservationOrderUid);
                // write a header for each value table found
                FormatElementNoPrefix("Header", "", colsListData);
                // clear the list for the next header
                colsListData.Clear();
            }

            // one row per ListObservationItem
            foreach (var observationItem in listTables)
            {
                //     start new row
                _writer.WriteStartElement("Row");
                //     first column is the observationItem.Name
                FormatElementNoPrefix("Column", observationItem.Name);
                // iterator for the GUIDs for each value table which will be paired with the observationItem
                foreach (var ooGuid in col)
                {
                    // find the value that pairs the ObservationOrder and the ObservationItem
                    ObservationValue ov = ovs.Find(x =>
                        x.ObservationOrderUid == ooGuid && x.ObservationItemUid == observationItem.ObservationItemUid);
                    // write the corresponding ObservationValue.ObservationValue to the column in the table
                    FormatElementNoPrefix("Column", ov?.ObservationValue);
                }

                // Each item row has a name column plus one column per order. Find returns the
                // first value matching both the order and the item; when none matches, ov is null
                // and a null value is passed for that column.
                _writer.WriteEndElement();
            }

            // Closes Table, then the UserDefinedHistory element opened before the List.
            _writer.WriteEndElement();
            _writer.WriteEndElement();

            return true;
        }

        /// <summary>
        /// Writes an address table under modelName, one row per AddressHistory in list order. It
        /// returns true only when at least one row was built. A blank modelName or a null or empty
        /// list writes nothing and returns false.
        /// </summary>
        public bool FormatAddressList(string modelName, IEntityObjectList<AddressHistory> addressHistoryList)
        {
            var addressInfoRows = new List<List<string>>();
            if (!String.IsNullOrWhiteSpace(modelName) && addressHistoryList != null && addressHistoryList.Count > 0)
            {
                string useFormat = dateFormatNumbers;

                foreach (AddressHistory ah in addressHistoryList)
                {
                    // The address type name comes from the ListMisc entry for AddressTypeUid,
                    // loaded with the cache rule. A missing entry or blank name becomes a single
                    // space, as do missing start and end dates.
                    var al = ah.Context.GetObjectFromTable<ListMisc>(ah.AddressTypeUid, ObjectContext.LoadRules.Cache);
                    string start = ah.StartDateTimeNull == null ? " " : ah.StartDateTime.Date.ToString(useFormat);
                    string end = ah.EndDateTimeNull == null ? " " : ah.EndDateTime.Date.ToString(useFormat);
                    string type = al != null && !string.IsNullOrWhiteSpace(al.Name) ? al.Name : " ";
                    addressInfoRows.Add(new List<string> {start, end, type, GetAddressString(ah)});
                }

                if (addressInfoRows.Count > 0)
                {
                    // The column widths 1200 + 1200 + 1400 + 6200 add up to 10000.
                    var headers = new List<List<KeyValuePair<string, string>>>
                    {
                        CreateNameWidthTableHeaders("Start Date", "1200"),
                        CreateNameWidthTableHeaders("End Date", "1200"),
                        CreateNameWidthTableHeaders("Address Type", "1400"),
                        CreateNameWidthTableHeaders("Full Address", "6200")
                    };
                    FormatTable(modelName, headers, addressInfoRows, true, true);
                }
            }

            return addressInfoRows.Count > 0;
        }

        public bool FormatImplantableDeviceLists(string modelName,
            List<PatientMedicalDeviceHistory> summaryListOfdevices,
            List<PatientMedicalDeviceHistory> detailedListOfdevices,
            List<PatientMedicalDeviceHistory> detailedListOfdevicesExcludeDeleted
        )
        {
            // Returns false without writing when modelName is blank or when both the summary and
            // detailed lists are null or empty; the exclude-deleted list does not count in this
            // check.
            if (String.IsNullOrWhiteSpace(modelName) || ((summaryListOfdevices == null ||
                                                          summaryListOfdevices.Count == 0) &&
                                                         (detailedListOfdevices == null ||
                                                          detailedListOfdevices.Count == 0)))
            {
                return false;
            }

            // All three tables sit inside one element named by the prefixed modelName, and each
            // table is skipped on its own when its list is null or empty.
            _writer.WriteStartElement(_prefix + modelName);
            FormatImplantableDeviceTable(_prefix + modelName + "Summary", summaryListOfdevices);
            FormatImplantableDeviceTable(_prefix + modelName + "Detail", detailedListOfdevices);
            FormatImplantableDeviceTable(_prefix + modelName + "DetailExclude", detailedListOfdevicesExcludeDeleted);
            _writer.WriteEndElement();

            return true;
        }

        /// <summary>
        /// Writes one four-column device table. Dates use dateFormatNumbers on the date part only,
        /// and missing dates or blank notes become a single space; the device name is passed
        /// through as it is.
        /// </summary>
        private void FormatImplantableDeviceTable(string elementName, List<PatientMedicalDeviceHistory> devices)
        {
            if (devices == null || devices.Count == 0)
            {
                return;
            }

            string useFormat = dateFormatNumbers;
            var deviceInfoRows = new List<List<string>>();
            foreach (var pmdh in devices)
            {
                string start = !pmdh.DeviceActiveDate.HasValue
                    ? " "
                    : pmdh.DeviceActiveDate.DateTime.Date.ToString(useFormat);
                string end = !pmdh.DeviceInactiveDate.HasValue
                    ? " "
                    : pmdh.DeviceInactiveDate.DateTime.Date.ToString(useFormat);
                string device = pmdh.GmdnPTName;
                string notes = !String.IsNullOrWhiteSpace(pmdh.Notes) ? pmdh.Notes : " ";
                deviceInfoRows.Add(new List<string> {start, end, device, notes});
            }

            // These widths, 1200 + 1270 + 4730 + 2800, also add up to 10000.
            var deviceTableHeaders = new List<List<KeyValuePair<string, string>>>
            {
                CreateNameWidthTableHeaders("Active Date", "1200"),
                CreateNameWidthTableHeaders("Inactive Date", "1270"),
                CreateNameWidthTableHeaders("Device", "4730"),
                CreateNameWidthTableHeaders("Notes", "2800")
            };
            FormatTable(elementName, deviceTableHeaders, deviceInfoRows, true, true);
        }

        /// <summary>
        /// Uses the stored FullAddress when present, with line breaks replaced by three spaces.
        /// Otherwise it joins city, state, zip and country, skipping blank parts; for example, City
        /// A, State B and Zip C with no country give 'A, B  C'. A null Address1, or all parts
        /// blank, returns a single space.
        /// </summary>
        private string GetAddressString(AddressHistory addressHistory)
        {
            string addressValue = " ";
            if (addressHistory.Address1 == null)
            {
                return addressValue;
            }

            if (!String.IsNullOrWhiteSpace(addressHistory.Address1.FullAddress))
            {
                return addressHistory.Address1.FullAddress.Replace(Environment.NewLine, "   ");
            }

            var address = new StringBuilder("");
            // city state zip country
            if (!String.IsNullOrWhiteSpace(addressHistory.Address1.City))
            {
                address.Append(addressHistory.Address1.City);
            }

            if (!String.IsNullOrWhiteSpace(addressHistory.Address1.State))
            {
                address.Append(", " + addressHistory.Address1.State);
            }

            if (!String.IsNullOrWhiteSpace(addressHistory.Address1.Zip))
            {
                address.Append("  " + addressHistory.Address1.Zip);
            }

            if (!String.IsNullOrWhiteSpace(addressHistory.Address1.Country))
            {
                address.Append("  " + addressHistory.Address1.Country);
            }

            if (address.Length > 0)
            {
                return address.ToString();
            }

            return addressValue;
        }

        /// <summary>
        /// Hides an item once asOfDate reaches its inactive date, or while asOfDate is before its
        /// active date; &amp;&amp; binds tighter than ||. For example, an item active from day 5
        /// and inactive from day 10 shows only for asOfDate days 5 through 9.
        /// </summary>
        public bool ShouldShowHistoryItem(DateTime activeDate, DateTime? inactiveDate, DateTime asOfDate)
        {
            if (inactiveDate != null && asOfDate >= inactiveDate || asOfDate < activeDate)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Groups rows by PatientHistoryUid and QuestionUid. In a group of two or more, rows with
        /// an empty AnswerName are dropped, so a group whose rows all lack answers disappears; a
        /// lone row is kept even without an answer. For example, rows (Q1, 'Yes') and (Q1, '') keep
        /// only 'Yes'. Groups come out in first-appearance order, with each group's rows together.
        /// </summary>
        public List<ViewPatientHistory> FilterInvalidAnswerRows(IEntityObjectList<ViewPatientHistory> viewList)
        {
            var finalList = viewList.ToList();

            var groups = finalList
                .GroupBy(x => new {x.PatientHistoryUid, x.QuestionUid})
                .Select(x => x);

            finalList =
                groups.SelectMany((x) =>
                {
                    var localList = x.ToList();
                    if (localList.Count > 1)
                    {
                        return localList
                            .Where(viewPatientHistory =>
                                !string.IsNullOrEmpty(viewPatientHistory.AnswerName));
                    }

                    return localList; // entry with no Answer that does not match another QuestionID/PatientHistoryUid
                }).ToList();

            return finalList;
        }

        /// <summary>
        /// Defines seven immunization columns; Dose takes its width from defaulTableWidthValue and
        /// the others are fixed. The column order must match the field order of the rows built in
        /// FormatImmunizationHistoryTable.
        /// </summary>
        private List<List<KeyValuePair<string, string>>> CreateImmunizationHistoryHeaders()
        {
            var headers = new List<(string Name, string Width)>
            {
                ("Vaccine", "1200"),
                ("Type", "1200"),
                ("Date Administered", "1500"),
                ("Lot Number", "1500"),
                ("Expiration Date", "1500"),
                ("Dose", defaulTableWidthValue),
                ("Notes", "1200")
            };

            var columnHeaders = new List<List<KeyValuePair<string, string>>>();
            headers.ForEach(x => columnHeaders.Add(CreateNameWidthTableHeaders(x.Name, x.Width)));
            return columnHeaders;
        }

        /// <summary>
        /// Defines nine columns whose order must match the values list built in
        /// FormatVaccineAdministeredDetailTable; Site takes its width from defaulTableWidthValue.
        /// </summary>
        private List<List<KeyValuePair<string, string>>> CreateVaccineAdministeredDetailHeaders()
        {
            var headers = new List<(string Name, string Width)>
            {
                ("Vaccine", "1200"),
                ("Type", "1200"),
                ("Admin Date", "1200"),
                ("Site", defaulTableWidthValue),
                ("Dose", "700"),
                ("Lot", "1100"),
                ("Mfr", "1200"),
                ("VIS Given", "1200"),
                ("Administered By", "1550"),
            };

            var columnHeaders = new List<List<KeyValuePair<string, string>>>();
            headers.ForEach(x => columnHeaders.Add(CreateNameWidthTableHeaders(x.Name, x.Width)));
            return columnHeaders;
        }

        /// <summary>
        /// Writes nothing when both inputs are empty. Otherwise it opens one prefixed element
        /// holding the table first and then the plain list, each only when it has content.
        /// </summary>
        public void FormatImmunizationHistory(string elementName,
            List<(string VaccineName, string VaccineType, string Date, string Lot, string Expiration, string Dose,
                string Notes)> tableRows,
            IList rowsForList)
        {
            if (!tableRows.Any() && rowsForList.Count == 0)
            {
                return; // no xml content
            }

            _writer.WriteStartElement(_prefix + elementName);
            if (tableRows.Any())
            {
                FormatImmunizationHistoryTable(elementName, tableRows);
            }

            if (rowsForList.Count > 0)
            {
                FormatElementList(rowsForList);
            }

            _writer.WriteEndElement();
        }

        /// <summary>
        /// Has the same shape as FormatImmunizationHistory, but writes the nine-column vaccine
        /// detail table.
        /// </summary>
        public void FormatVaccineAdministeredDetail(string elementName,
            List<(string VaccineName, string VaccineType, string AdminDate, string Site, string Dose, string Lot,
                string Mfr, string VisGiven, string AdminBy)> tableRows,
            IList rowsForList)
        {
            if (!tableRows.Any() && rowsForList.Count == 0)
            {
                return; // no xml content
            }

            _writer.WriteStartElement(_prefix + elementName);
            if (tableRows.Any())
            {
                FormatVaccineAdministeredDetailTable(elementName, tableRows);
            }

            if (rowsForList.Count > 0)
            {
                FormatElementList(rowsForList);
            }

            _writer.WriteEndElement();
        }

        private void FormatImmunizationHistoryTable(string elementName,
            List<(string VaccineName, string VaccineType, string Date, string Lot, string Expiration, string Dose,
                string Notes)> dataList)
        {
            // Each tuple becomes one row in field order, matching the header order from
            // CreateImmunizationHistoryHeaders.
            var values = dataList.Select(data =>
                    new List<string> {data.VaccineName, data.VaccineType, data.Date, data.Lot, data.Expiration, data.Dose, data.Notes})
                .ToList();

            var immunizationHistoryHeaders = CreateImmunizationHistoryHeaders();

            FormatTable(elementName, immunizationHistoryHeaders, values, true, false);
        }

        private void FormatVaccineAdministeredDetailTable(string elementName,
            List<(string VaccineName, string VaccineType, string AdminDate, string Site, string Dose, string Lot,
                string Mfr, string VisGiven, string AdminBy)> dataList)
        {
            // Each tuple becomes one nine-cell row in field order, matching
            // CreateVaccineAdministeredDetailHeaders.
            var values = dataList.Select(data =>
                    new List<string>
                    {
                        data.VaccineName, data.VaccineType, data.AdminDate, data.Site, data.Dose, data.Lot,
                        data.Mfr, data.VisGiven, data.AdminBy
                    })
                .ToList();

            var immunizationHistoryHeaders = CreateVaccineAdministeredDetailHeaders();

            FormatTable(elementName, immunizationHistoryHeaders, values, true, false);
        }

        /// <summary>
        /// Joins entries with '; ', but uses '; and, ' before the last one. For example, a, b, c
        /// give 'a; b; and, c'; two entries give 'a; and, b'; one entry gives just 'a'; an empty
        /// list gives ''. The idx counter starts at 1, so it equals Count exactly when the last
        /// entry is appended.
        /// </summary>
        protected string SemicolonSeparatedList(ArrayList stringSet)
        {
            var ret = new StringBuilder("");

            var en = stringSet.GetEnumerator();
            int idx = 1;
            while (en.MoveNext())
            {
                string cur = (string) en.Current;
                if (ret.Length > 0)
                {
                    if (idx == stringSet.Count)
                    {
                        ret.Append("; and, ");
                    }
                    else
                    {
                        ret.Append("; ");
                    }
                }

                ret.Append(cur);
                ++idx;
            }

            return ret.ToString();
        }

        /// <summary>
        /// Appends newlineInXml after every entry, the last one included, so a non-empty list
        /// always ends with a newline.
        /// </summary>
        protected string NewLineSeparatedList(ArrayList stringSet)
        {
            var ret = new StringBuilder("");

            foreach (string h in stringSet)
            {
                ret.Append(h + newlineInXml);
            }

            return ret.ToString();
        }

        /// <summary>
        /// Returns false as soon as a patient history with more than one row is followed by a
        /// different one; otherwise returns true. Only consecutive runs are counted, and the last
        /// run is never checked. For example, uids A, B, B give true, while A, A, B give false; an
        /// empty list gives true.
        /// </summary>
        private bool AnalyzeUserDefHistoryForTabs(List<ViewPatientHistory> userDHDataList)
        {
            bool sortByDisplayOrder = true; // assume it is tabbed
            if (userDHDataList.Count > 0)
            {
                Guid oneHistoryUid = Guid.Empty;
                int qCount = 0;
                foreach (ViewPatientHistory viewPatientHistory in userDHDataList)
                {
                    if (oneHistoryUid == viewPatientHistory.PatientHistoryUid)
                    {
                        ++qCount;
                    }
                    else if (oneHistoryUid == Guid.Empty)
                    {
                        oneHistoryUid = viewPatientHistory.PatientHistoryUid;
                        qCount = 1;
                    }
                    else // on switch to next HistoryUid
                    {
                        if (qCount > 1)
                        {
                            sortByDisplayOrder = false; // it is not a UDH list
                            break;
                        }

                        oneHistoryUid = viewPatientHistory.PatientHistoryUid;
                        qCount = 1;
                    }
                }
            }

            return sortByDisplayOrder;
        }

        /// <summary>
        /// Returns eight cells as label/value pairs: question (or 'Question'), answer (or
        /// 'Answer'), 'Notes', notes, 'Recorded', creation date, 'DisplayOrder', display order.
        /// Index 0 feeds the generic headers and indexes 1 and 3 feed the generic table cells, so
        /// reordering the cells breaks both.
        /// </summary>
        private List<string> FormatUserDefHistoryTableRow(ViewPatientHistory userDefinedPH)
        {
            var cols = new List<string>();
            cols.Add(string.IsNullOrEmpty(userDefinedPH.QuestionName) ? "Question" : userDefinedPH.QuestionName);
            cols.Add(string.IsNullOrEmpty(userDefinedPH.AnswerName) ? "Answer" : userDefinedPH.AnswerName);
            cols.Add("Notes");
            cols.Add(string.IsNullOrEmpty(userDefinedPH.Notes) ? "" : userDefinedPH.Notes);
            cols.Add("Recorded");
            cols.Add(userDefinedPH.OriginCreateTimeNull == null
                ? ""
                : userDefinedPH.OriginCreateTime.ToString(dateFormatNumbers));
            cols.Add("DisplayOrder");
            cols.Add(userDefinedPH.QuestionDisplayOrderNull == null
                ? ""
                : userDefinedPH.QuestionDisplayOrder.ToString());
            return cols;
        }

        /// <summary>
        /// Appends the first cell, the question name, of each collected row; an empty colsList adds
        /// nothing.
        /// </summary>
        private void GetHeadersForUDHTable(List<List<string>> colsList, List<string> headersList)
        {
            foreach (List<string> widthHeader in colsList)
            {
                headersList.Add(widthHeader[0]);
            }
        }

        /// <summary>
        /// Turns one history's rows into table cells: the answer, plus a space and the notes when
        /// the notes are non-empty. For example, answer Yes with notes Daily gives 'Yes Daily'.
        /// Rows with fewer than four cells are skipped.
        /// </summary>
        private List<string> AccumulateUDHColumns(List<List<string>> colsList)
        {
            var tableRowStrings = new List<string>();
            foreach (List<string> q in colsList)
            {
                if (q.Count >= 4)
                {
                    if (q[3].Length > 0)
                    {
                        tableRowStrings.Add(q[1] + " " + q[3]);
                    }
                    else
                    {
                        tableRowStrings.Add(q[1]);
                    }
                }
            }

            return tableRowStrings;
        }

        /// <summary>
        /// Observation is the DisplayTypeID value that both FormatUserDedfinedHistory and
        /// FormatObservationHistory compare against.
        /// </summary>
        private enum UserDefinedHistoryTypes
        {
            Observation = 4
        }
    }
}
