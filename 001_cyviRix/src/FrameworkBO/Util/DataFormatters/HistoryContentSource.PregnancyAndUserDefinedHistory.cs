/*
 * Writes parts of a patient history report as XML through the class's shared writer.
 * GetPregnancyTables reads the patient's pregnancy-history answers, turns each run of answers
 * sharing a PatientHistoryUid into one table row, and keeps the newest set of summary answers for
 * a separate single-row table. FormatHistoryListDetails turns one history's details into a text
 * line and files it, by display order, into caller-supplied sorted lists. FormatHistoryCollection
 * walks patientHistoryList for one group and writes a Collection element with one CollectionItem
 * per history, built from the six-slot list that GatherHistoryFields returns.
 * GetUserDefinedHistoryUids picks active user-defined groups other than the built-in ones, and
 * GetFamilyHistory formats family history under two field names.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using Neo.Core;
using System.Data.SqlClient;
using System.Data;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters;
using cyviRix.Prm.BusinessObject;
using Neo.Framework;

namespace FrameworkBO.Util.DataFormatters
{
    public partial class HistoryContentSource : ContentSourceBase
    {
        #region Family Histories
        /****************************************************
        * PRIVATE FORMAT METHODS
        ******************************************************/
        #region FormatFamilyHistory

        private void GetPregnancyTables()
        {
            // Maps each summary question to a slot from 0 to 8. Slot i is stored in
            // summaryValues[i] and shown under summaryLabels[i], so the three must stay aligned.
            Dictionary<Guid, int> rowQuestionUids = new Dictionary<Guid, int>();
            rowQuestionUids.Add(new Guid("078DC26E-5AC4-4901-A7B9-CF310B9610EB"), 0);
            rowQuestionUids.Add(new Guid("06A4FACD-95DC-49B7-818C-281B2F77ED9B"), 1);
            rowQuestionUids.Add(new Guid("AB32756C-9EE9-446D-885C-5F9AF8953907"), 2);
            rowQuestionUids.Add(new Guid("D0A9A7EC-304D-4EE4-B7CE-E83B515B7162"), 3);
            rowQuestionUids.Add(new Guid("7763187F-B484-4159-8FEC-CB9A66D783C1"), 4);
            rowQuestionUids.Add(new Guid("046DF942-479F-4378-9760-A05829C5C5B0"), 5);
            rowQuestionUids.Add(new Guid("8DCF1FB1-CDFC-4D88-B40B-EC7B1967A5A1"), 6);
            rowQuestionUids.Add(new Guid("B95949D7-0E15-4801-92C4-9A4FA25C0831"), 7);
            rowQuestionUids.Add(new Guid("1E6D28EE-F593-4551-A76C-A9BD8BD819A9"), 8);

            // Maps each table question to its cell in rowVals. Every index must stay below 9
            // because rowVals and both header arrays have nine entries. The column is chosen by
            // this index, not by the order of the Add calls.
            Dictionary<Guid, int> columnQuestionUids = new Dictionary<Guid, int>();
            columnQuestionUids.Add(new Guid("FFFFFFFF-0000-0000-0000-000000000002"), 0); //Year of Delivery (table)
            columnQuestionUids.Add(new Guid("00000000-0000-0000-0000-000000000033"), 1); //Delivery Type
            columnQuestionUids.Add(new Guid("00000000-0000-0000-0000-000000000034"), 2); //Gestational Age
            columnQuestionUids.Add(new Guid("00000000-0000-0000-0000-000000000035"), 3); //Duration of Labor
            columnQuestionUids.Add(new Guid("00000000-0000-0000-0000-000000000040"), 4); //Anesthesia Used
            // Several questions share a column index (7 for place, 8 for comments); their answers
            // are joined in the same cell in answer order. Index 7 matches "Place and Deliverer"
            // in nativeColumns.
            columnQuestionUids.Add(new Guid("00000000-0000-0000-0000-000000000039"), 7); //In/Out of 3A-3C
            columnQuestionUids.Add(new Guid("00000000-0000-0000-0000-000000000036"), 5); //Birth Weight (g) xx lbs oz
            columnQuestionUids.Add(new Guid("00000000-0000-0000-0000-000000000037"), 6); //Gender/Sex
            columnQuestionUids.Add(new Guid("00000000-0000-0000-0000-000000000083"), 7); //Inpatient
            columnQuestionUids.Add(new Guid("00000000-0000-0000-0000-000000000084"), 7); //Outpatient
            columnQuestionUids.Add(new Guid("00000000-0000-0000-0000-000000000042"), 8); //Comments/Complications
            columnQuestionUids.Add(new Guid("00000000-0000-0000-0000-000000000085"), 8); //Infant Complications

            List<string> summaryLabels = new List<string>();
            summaryLabels.Add("Gravida");
            summaryLabels.Add("Para");
            summaryLabels.Add("Full Term");
            summaryLabels.Add("Premature");
            summaryLabels.Add("TAB");
            summaryLabels.Add("Miscarriage");
            summaryLabels.Add("Ectopic");
            summaryLabels.Add("Multiple Births");
            summaryLabels.Add("Living");

            // Widths for the summary table headers, paired by index with summaryLabels. The header
            // loop reads nine entries from each.
            string[] widths = new string[] { "850", "750", "750", "1200", "750", "1200", "850", "900", "750" };

            List<string> nativeColumns = new List<string>();
            nativeColumns.Add("Delivery Date");
            nativeColumns.Add("Delivery Type");
            nativeColumns.Add("GA");
            nativeColumns.Add("Labor");
            nativeColumns.Add("Anesthesia Used");
            nativeColumns.Add("Birth Weight");
            nativeColumns.Add("Gender");
            nativeColumns.Add("Place and Deliverer");
            nativeColumns.Add("Comments");

            // nativeWidths pairs by index with nativeColumns. summaryValues starts empty so that
            // any slot with no answer prints as a single space.
            string[] nativeWidths = new string[] { "1000", "1000", "750", "750", "1200", "1200", "750", "1000", "1400" };
            string[] summaryValues = new string[] { "", "", "", "", "", "", "", "", "" };

            // MinValue means no summary answer has been kept yet. The summary table is written
            // only after this moves past it.
            DateTime summaryDate = DateTime.MinValue;
            FetchSpecification fSpec = new FetchSpecification(typeof(ViewPatientHistory));
            fSpec.Qualifier = Qualifier.Format("PatientUid={0} AND HistoryGroupUid={1}", patientUid, SystemGuid.HistoryGroupPregnancyHistory);
            IEntityObjectList<ViewPatientHistory> patientHistory = objectContext.GetLocalObjects<ViewPatientHistory>(fSpec);
            // Orders the answers by creation time, then by question display order. An answer with
            // no display order sorts as -1, ahead of the others. Rows break wherever
            // PatientHistoryUid changes between neighbouring answers, so one history gives a
            // single row only while its answers stay adjacent in this order.
            var answerList = _historyFormatter.FilterInvalidAnswerRows(patientHistory)
                .OrderBy(x => x.OriginCreateTime)
                .ThenBy(x => ((x.QuestionDisplayOrderNull.HasValue) ? x.QuestionDisplayOrder : -1))
                .ToList();
            // Holds the history whose row is being filled. Guid.Empty means no row has started
            // yet.
            Guid prevPatientHistoryUid = Guid.Empty;

            // With no answers, nothing is written, not even empty elements.
            if (answerList.Count > 0)
            {
                writer.WriteStartElement(FieldNames.ComprehensiveOBPregnancies.ToString());
                writer.WriteStartElement("Table");		//fake a table, so we can reuse the formatter methods used by the other tables
                writer.WriteAttributeString("Single", "True");

                //build columns header
                for (int i = 0; i < 9; i++)
                {
                    // Each header gets two name/value pairs: _fieldName with the column label, and
                    // Width with that column's width.
                    List<string> vals = new List<string>();
                    vals.Add(_fieldName);
                    vals.Add(nativeColumns[i]);
                    vals.Add("Width");
                    vals.Add(nativeWidths[i]);
                    FormatElementNoPrefix(FieldNames.Header.ToString(), "", vals);
                }
                // Cells start as a single space, so the separator check at the append always sees
                // Length > 0. For example, a cell given answers A and then B becomes "   A  B":
                // the space, two separator spaces, A, two more spaces, then B.
                string[] rowVals = new string[] { " ", " ", " ", " ", " ", " ", " ", " ", " " };

                foreach (ViewPatientHistory item in answerList)
                {
                    // A new PatientHistoryUid closes the row built for the previous history before
                    // any of this answer is stored.
                    if (prevPatientHistoryUid != item.PatientHistoryUid)
                    {
                        // The first answer has no open row to close.
                        if (prevPatientHistoryUid != Guid.Empty)
                        {
                            writer.WriteStartElement(FieldNames.Row.ToString());
                            for (int i = 0; i < 9; i++)
                            {
                                FormatElementNoPrefix(FieldNames.Column.ToString(), (rowVals[i].Length > 0 ? rowVals[i] : " "));
                                // Resetting each cell to a space clears it for the next history's
                                // row.
                                rowVals[i] = " ";
                            }
                            writer.WriteEndElement();
                        }
                        prevPatientHistoryUid = item.PatientHistoryUid;
                    }

                    // An answer whose question has no column is left out of the table but can
                    // still feed the summary below.
                    if (columnQuestionUids.ContainsKey(item.QuestionUid))
                    {
                        int columnIndex = columnQuestionUids[item.QuestionUid];
                        if (rowVals[columnIndex].Length > 0)
                        {
                            rowVals[columnIndex] += "  ";
                        }
                        rowVals[columnIndex] += item.AnswerName;
                    }
                    // A summary answer counts only if it is non-blank and has a creation time.
                    if (rowQuestionUids.ContainsKey(item.QuestionUid) && !string.IsNullOrWhiteSpace(item.AnswerName))
                    {
                        if (item.OriginCreateTimeNull.HasValue)
                        {
                            // A later creation time drops every summary value gathered so far.
                            // Only answers from the latest creation time survive. For example,
                            // answers at T1 for slots 0 and 1, then one at T2 for slot 0, leave
                            // slot 0 from T2 and slot 1 blank.
                            if (item.OriginCreateTime > summaryDate)
                            {
                                summaryDate = item.OriginCreateTime;

                                for (int i = 0; i < summaryValues.Length; i++)
                                {
                                    summaryValues[i] = "";
                                }
                            }

                            // Answers with the same creation time as summaryDate add to the
                            // current set. A second answer for the same slot replaces the first.
                            summaryValues[rowQuestionUids[item.QuestionUid]] = item.AnswerName;
                        }
                    }
                }

                // The loop closes a row only when the history changes, so the last history's row
                // is still open and is written here.
                if (prevPatientHistoryUid != Guid.Empty)
                {
                    writer.WriteStartElement(FieldNames.Row.ToString());
                    for (int i = 0; i < 9; i++)
                    {
                        FormatElementNoPrefix(FieldNames.Column.ToString(), rowVals[i]);
                        rowVals[i] = " ";
                    }
                    writer.WriteEndElement();
                }

                writer.WriteEndElement(); //table
                writer.WriteEndElement(); //OB Pregnancies

                // The summary table appears only when at least one summary answer with a creation
                // time was kept.
                if (summaryDate > DateTime.MinValue)
                {
                    writer.WriteStartElement(FieldNames.ComprehensiveOBSummary.ToString());
                    writer.WriteStartElement("Table");       //fake a table, so we can reuse the formatter methods used by the other tables
                    writer.WriteAttributeString("Single", "True");

                    //build columns header
                    for (int i = 0; i < 9; i++)
                    {
                        List<string> vals = new List<string>();
                        vals.Add(_fieldName);
                        vals.Add(summaryLabels[i]);
                        vals.Add("Width");
                        vals.Add(widths[i]);
                        FormatElementNoPrefix(FieldNames.Header.ToString(), "", vals);
                    }

                    // The summary always has exactly one data row, filled from summaryValues by
                    // slot.
                    writer.WriteStartElement(FieldNames.Row.ToString());
                    for (int i = 0; i < 9; i++)
                    {
                        FormatElementNoPrefix(FieldNames.Column.ToString(), (summaryValues[i].Length > 0 ? (summaryValues[i]).ToString() : " "));
                    }
                    writer.WriteEndElement(); //row
                    writer.WriteEndElement(); //table
                    writer.WriteEndElement(); //OB Pregnancies Summary

                }
            }
        }

        /// <summary>
        /// Format the history details into the buffer.  The question name is written first (a leading '*' or '**' is removed),
        /// optionally underlined, followed by the answers, the notes and a private visit remark.  The result is added to the
        /// history list, and also to the active history list when the history is not inactive; inactive histories are struck through.
        /// </summary>
        /// <returns>the formatted history string</returns>
        private string FormatHistoryListDetails(IEntityObjectList<PatientHistoryDetail> details, StringBuilder buffer, bool useUnderline, PatientHistory historyRecord, ListHistoryGroup historyGroup, SortedList<int, string> historyList, SortedList<int, string> activeHistoryList, ref int pseudoDisplayOrder)
        {
            // Null or empty details return an empty string, add nothing to either list and leave
            // pseudoDisplayOrder unchanged.
            if (details != null && details.Count > 0)
            {
                // -1 means no order has been found yet. It takes the first QuestionDisplayOrder
                // present among items that have a question or an answer.
                int displayOrder = -1;

                // print turns true once an answer is written, so ", " goes only between answers
                // and never right after the question heading.
                Boolean print = false;
                foreach (PatientHistoryDetail item in details)
                {
                    // Items with neither a question nor an answer add nothing.
                    if (!string.IsNullOrEmpty(item.QuestionName) || !string.IsNullOrEmpty(item.AnswerName))
                    {
                        if (!string.IsNullOrEmpty(item.AnswerName) || !string.IsNullOrEmpty(item.QuestionName))
                        {
                            if (displayOrder < 0)
                            {
                                if (item.QuestionDisplayOrderNull.HasValue)
                                {
                                    displayOrder = item.QuestionDisplayOrder;
                                }
                            }
                        }

                        // The heading is written only while the buffer is empty. With an empty
                        // buffer passed in, it comes from the first qualifying item, and later
                        // items add only their answers.
                        if (buffer.Length > 0)
                        {
                            if (print && !string.IsNullOrEmpty(item.AnswerName))
                            {
                                buffer.Append(", ");
                            }
                        }
                        else
                        {
                            if (useUnderline)
                            {
                                buffer.Append("<underline>");
                            }

                            // "**" is tested before "*", so "**Name" loses both stars while
                            // "*Name" loses one.
                            if (item.QuestionName != null && item.QuestionName.StartsWith("**"))
                            {
                                buffer.Append(item.QuestionName.Substring(2, item.QuestionName.Length - 2));
                            }
                            else if (item.QuestionName != null && item.QuestionName.StartsWith("*"))
                            {
                                buffer.Append(item.QuestionName.Substring(1, item.QuestionName.Length - 1));
                            }
                            else
                            {
                                buffer.Append(item.QuestionName);
                            }

                            if (useUnderline)
                            {
                                buffer.Append("</underline>");
                                // Clearing this by-value flag affects only the rest of this call;
                                // the heading is not written again anyway.
                                useUnderline = false;
                            }
                            // The space separates the heading from the first answer. For example,
                            // question "*Smoker" with answers "Yes" and "Daily" gives "Smoker Yes,
                            // Daily".
                            buffer.Append(" ");
                        }

                        if (!string.IsNullOrEmpty(item.AnswerName))
                        {
                            buffer.Append(item.AnswerName);
                            print = true;
                        }
                    }
                }

                //Append the notes only if there is something already in the history string

                if (buffer.Length > 0 && !string.IsNullOrEmpty(historyRecord.Notes))
                {
                    // Notes follow the answers after one space.
                    buffer.Append(" " + historyRecord.Notes);
                }

                if (buffer.Length > 0 && historyRecord.Visit != null && historyRecord.Visit.VisitTypeUid == SystemGuid.VisitType_Private)
                {
                    buffer.Append(" (Information from Private Visit).  ");
                }

                if (buffer.Length > 0)
                {
                    // When no item gave a display order, the shared counter supplies the next
                    // number. It is passed by ref, so the numbers keep rising across histories.
                    if (displayOrder < 0)
                    {
                        pseudoDisplayOrder++;
                        displayOrder = pseudoDisplayOrder;
                    }

                    // SortedList keys must be unique, so a taken key moves to the next counter
                    // value, checked against both lists. For example, if key 3 and counter values
                    // 1 and 2 are taken with the counter at 0, the key becomes 3 only if free,
                    // else it keeps moving up.
                    while (historyList.Keys.Contains(displayOrder) || activeHistoryList.Keys.Contains(displayOrder))
                    {
                        pseudoDisplayOrder++;
                        displayOrder = pseudoDisplayOrder;
                    }

                    // A history is active when it has no inactive date, or its inactive date falls
                    // after asOfDate. Active text goes into both lists, while inactive text goes
                    // only into historyList and is struck through.
                    if (!historyRecord.InactiveDate.HasValue || (asOfDate.HasValue && historyRecord.InactiveDate > asOfDate)) {
                        historyList.Add(displayOrder, buffer.ToString());
                        activeHistoryList.Add(displayOrder, buffer.ToString());
                    }
                    else {
                        historyList.Add(displayOrder, FormatWithStrikethru(buffer.ToString()));
                    }
                }

                // The caller gets the plain text, without strikethrough, even for an inactive
                // history.
                return buffer.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        private void FormatHistoryCollection(Guid groupUid, string questionName, string answerName, string activeTitle)
        {
            // The list is reused and cleared for each item. It alternates element names and
            // values.
            List<string> values = new List<string>();

            // The Collection element opens at the first written item and takes that history's
            // ActiveDate as ChangeDate. It is closed at the end only if it was opened.
            Boolean firstHistory = true;
            // Rises once for each history that passes the filters, even if that history is then
            // skipped. The third such history gets 3.
            int fakeDisplayOrder = 1;
            foreach (var history in patientHistoryList)
            {
                if (history.HistoryGroupUid.Equals(groupUid))
                {
                    //F1171881 - Hide Private Visit Data
                    if (history.Visit == null || history.Visit.VisitTypeUid != SystemGuid.VisitType_Private || (rpnOptions != null && rpnOptions.ShowPrivateVisits))
                    {
                        //  Omit patient histories tagged as restricted based on QuestionAnswer words.
                        if (!IsRestrictedPatientHistoryUid(history.PatientHistoryUid))
                        {
                            // Slot layout: 0 question name, 1 active flag, 2 date, 3 answers, 4
                            // notes, 5 display order.
                            List<string> val = GatherHistoryFields(history, fakeDisplayOrder++);
                            // val[0] is null when the first detail's QuestionName is null, and
                            // that history writes no item.
                            if (val[0] != null && val[3] != null)
                            {
                                //format the collection
                                //recieve all the info we need to display it and make processing decisions.
                                if (firstHistory)
                                {
                                    writer.WriteStartElement("Collection");
                                    FormatDateTimeAttributeString("ChangeDate", (DateTime) history.ActiveDate);
                                    firstHistory = false;
                                }

                                values.Clear();

                                if (val[0].Length > 0)
                                {
                                    // The questionName and answerName arguments become element
                                    // names, passed through MakeValidXMLName.
                                    values.Add(MakeValidXMLName(questionName));
                                    values.Add(val[0]);
                                }
                                if (val[3].Length > 0)
                                {
                                    values.Add(MakeValidXMLName(answerName));
                                    values.Add(val[3]);
                                }
                                // && binds tighter than ||, so a Notes pair appears when there are
                                // notes or the visit is private. A private visit gets
                                // privateBanner in front even when the notes are empty.
                                if (val[4].Length > 0 || history.Visit != null && history.Visit.VisitTypeUid == SystemGuid.VisitType_Private)
                                {
                                    values.Add("Notes");
                                    string displayMemo = val[4];

                                    if (displayMemo.Length < 1)
                                    {
                                        displayMemo = "";
                                    }

                                    if (history.Visit != null && history.Visit.VisitTypeUid == SystemGuid.VisitType_Private)
                                    {
                                        values.Add(privateBanner + displayMemo);
                                    }
                                    else
                                    {
                                        values.Add(displayMemo);
                                    }
                                }
                                if (val[2].Length > 0)
                                {
                                    values.Add("Recorded");
                                    values.Add(val[2]);
                                }
                                if (val[5].Length > 0)
                                {
                                    values.Add("DisplayOrder");
                                    values.Add(val[5]);
                                }
                                // Each history becomes one CollectionItem holding only the pairs
                                // whose values were non-empty.
                                FormatElementNoPrefix("CollectionItem", "", values);
                            }
                        }
                    }
                }
            }
            //close off the collection if we printed something
            if (!firstHistory)
            {
                writer.WriteEndElement();
            }
        }

        private List<string> GatherHistoryFields(PatientHistory historyRecord, int fakeDisplayOrder)
        {
            // Always returns six strings: question name of the first detail, "True"/"False" active
            // flag, date, answers, notes and display order.
            List<string> fields = new List<string>(6);

            // Include question name and active flag, or only blank fields if the history record has no details
            if (historyRecord.PatientHistoryDetailPatientHistory != null && historyRecord.PatientHistoryDetailPatientHistory.Count > 0) {
                PatientHistoryDetail detail = historyRecord.PatientHistoryDetailPatientHistory[0];
                fields.Add(detail.QuestionName);
                // An empty state, Active or Chronic all count as active.
                if (historyRecord.ActiveStateUid == Guid.Empty || historyRecord.ActiveStateUid == SystemGuid.HistoryStateActive || historyRecord.ActiveStateUid == SystemGuid.HistoryStateChronic) {
                    fields.Add("True");
                }
                else {
                    fields.Add("False");
                }
            }
            else {
                // A record with no details yields six empty strings.
                while (fields.Count < 6)
                {
                    fields.Add("");
                }
                return fields;
            }

            DateTime summaryDate = DateTime.MinValue;
            StringBuilder answers = new StringBuilder();
            StringBuilder notes = new StringBuilder();
            StringBuilder order = new StringBuilder();
            // Only details for the record's own question are used. Sorting them by answer name
            // makes multiple answers join alphabetically.
            IEntityObjectList<PatientHistoryDetail> detailList = historyRecord.PatientHistoryDetailPatientHistory.Find("QuestionUid", historyRecord.QuestionUid);
            detailList.Sort("AnswerName", SortDirection.Ascending);
            foreach (PatientHistoryDetail pHDetailRecord in detailList)
            {
                // The display order comes from the first detail only. It uses that detail's
                // QuestionDisplayOrder if above 0, else its Question's DisplayOrder if above 0,
                // else fakeDisplayOrder. A detail with an empty QuestionUid goes straight to
                // fakeDisplayOrder.
                if (pHDetailRecord.QuestionUid != Guid.Empty && order.Length == 0)
                {
                    if (pHDetailRecord.QuestionDisplayOrderNull.HasValue && pHDetailRecord.QuestionDisplayOrder > 0)
                    {
                        order.Append(pHDetailRecord.QuestionDisplayOrder.ToString());
                    }
                    else if (pHDetailRecord.Question.DisplayOrder > 0)
                    {
                        order.Append(pHDetailRecord.Question.DisplayOrder.ToString());
                    }
                    else
                    {
                        order.Append(fakeDisplayOrder.ToString());
                    }
                }
                else if (order.Length == 0)
                {
                    order.Append(fakeDisplayOrder.ToString());
                }

                //determine the max recorded date from the available fields
                if (pHDetailRecord.RecordDateTimeNull.HasValue)
                {
                    // summaryDate ends as the latest RecordDateTime among the details.
                    if (pHDetailRecord.RecordDateTime.CompareTo(summaryDate) > 0)
                    {
                        summaryDate = pHDetailRecord.RecordDateTime;
                    }
                }

                //aggregate multi answers
                if (pHDetailRecord.AnswerName != null)
                {
                    // Null answers are skipped, while empty ones are still joined. For example,
                    // answers "A" and "B" give "A; B".
                    if (answers.Length > 0)
                    {
                        answers.Append("; ");
                    }
                    answers.Append(pHDetailRecord.AnswerName);

                }
            }

            //aggregate multi notes
            if (!string.IsNullOrEmpty(historyRecord.Notes))
            {
                // notes is always empty at this point, so the field is just historyRecord.Notes.
                if (notes.Length > 0)
                {
                    notes.Append("; ");
                }

                notes.Append(historyRecord.Notes);
            }

            // The date is the later of ActiveDate and the latest record time. If ActiveDate is not
            // later and no record time exists, the slot is empty.
            if (historyRecord.ActiveDate.CompareTo((NeoDate)summaryDate) > 0)
            {
                fields.Add(historyRecord.ActiveDate.ToShortDateString());
            }
            else if (summaryDate.CompareTo(DateTime.MinValue) > 0)
            {
                fields.Add(summaryDate.ToShortDateString());
            }
            else
            {
                fields.Add("");
            }

            if (answers.Length > 0)
            {
                fields.Add(answers.ToString());
            }
            else
            {
                fields.Add("");
            }

            if (notes.Length > 0)
            {
                fields.Add(notes.ToString());
            }
            else
            {
                fields.Add("");
            }

            if (order.Length > 0)
            {
                fields.Add(order.ToString());
            }
            else
            {
                fields.Add("");
            }

            while (fields.Count < 6)
            {
                fields.Add("");
            }
            return fields;
        }
        #endregion

        /// <summary>
        /// Collect the active user defined history groups that are not one of the built-in history groups
        /// </summary>
        private List<Guid> GetUserDefinedHistoryUids()
        {
            List<Guid> definedHistoryUids = new List<Guid>();

            // Built-in groups are left out even when a group record marks them as user-defined.
            List<Guid> specialHistories = new List<Guid>();
            specialHistories.Add(SystemGuid.HistoryGroupDrugAllergy);
            specialHistories.Add(SystemGuid.HistoryGroupEnvironmentAllergy);
            specialHistories.Add(SystemGuid.HistoryGroupFoodAllergy);
            specialHistories.Add(SystemGuid.HistoryGroupGeneticScreening);
            specialHistories.Add(SystemGuid.HistoryGroupImmunizationHistory);
            specialHistories.Add(SystemGuid.HistoryGroupInfectionHistory);
            specialHistories.Add(SystemGuid.HistoryGroupMedicalHistory);
            specialHistories.Add(SystemGuid.HistoryGroupMedicationHistory);
            specialHistories.Add(SystemGuid.HistoryGroupMenstrualHistory);
            specialHistories.Add(SystemGuid.HistoryGroupPregnancyHistory);
            specialHistories.Add(SystemGuid.HistoryGroupSocialHistory);
            specialHistories.Add(SystemGuid.HistoryGroupSpecialtyHistory);
            specialHistories.Add(SystemGuid.HistoryGroupSurgicalHistory);
            specialHistories.Add(SystemGuid.HistoryGroupDiabetes);
            specialHistories.Add(SystemGuid.HistoryGroupPreventativeCare);
            specialHistories.Add(SystemGuid.HistoryGroupFunctionalAssessment);

            foreach (ListHistoryGroup groupRecord in historyGroupList)
            {
                // Only groups with UserDefined equal to 1 and not inactive qualify.
                if (groupRecord.UserDefined == 1 && !groupRecord.Inactive)
                {
                    // Duplicate group records add their uid once, and the result keeps the order
                    // of historyGroupList.
                    if (!specialHistories.Contains(groupRecord.HistoryGroupUid) && !definedHistoryUids.Contains(groupRecord.HistoryGroupUid))
                    {
                        definedHistoryUids.Add(groupRecord.HistoryGroupUid);
                    }
                }
            }

            return definedHistoryUids;
        }

        /// <summary>
        /// Add formatted family history to Comprehensive patient profile result
        /// </summary>
        private void GetFamilyHistory()
        {
            // The same family history is written twice, under two field names, in this order.
            FormatFamilyHistory(FieldNames.FamilyHistory.ToString());
            FormatFamilyHistory(FieldNames.CompleteFamilyHistory.ToString());
        }

        #endregion
    }
}
