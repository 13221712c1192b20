/*
 * Writes patient history groups as XML through the shared writer. GetHistoryLists walks
 * historyGroupList and skips groups that are not needed or are user-defined. For each remaining
 * group that has patient history rows, the ordered formatter builds a complete list and an active
 * list, then writes an active element and a "Complete" element. User-defined groups go to
 * _historyFormatter, which appends into shared builders. A second ordered overload works from a
 * question list into SortedLists, and the unordered formatter turns ViewPatientHistory rows into a
 * question/answer table. Output depends on the shared fields asOfDate, rpnOptions, historyTables
 * and gatherHistoryTables.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters;
using Neo.Core;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;

#endregion

namespace FrameworkBO.Util.DataFormatters {
    public partial class HistoryContentSource : ContentSourceBase {
        /// <summary>
        /// Builds one text element from a positional list: index 1 is the value, index 3 or 5 a
        /// trailing value, and the "Timeframe" and "Notes" keys mark extra parts. For example,
        /// ["Name","Asthma","Code","J45"] has "Code" present and index 3 filled, so it gives
        /// "&lt;underline&gt;J45 Asthma&lt;/underline&gt;", and with only four entries nothing is
        /// added after it.
        /// </summary>
        private void FormatDxAttributesAsElement(string elementName, List<string> attributes) {
            var text = new StringBuilder();
            // A null list, fewer than two entries or a null value at index 1 returns before
            // anything is written, so no element is emitted at all.
            if (attributes == null
                || attributes.Count < 2
                || attributes[1] == null) {
                return;
            }

            // Code format is turned on by the word "Code" anywhere in the list, not by its
            // position.
            var codeFormat = attributes.Contains("Code");
            // An empty value skips only the underlined part; timeframe, notes and the trailing
            // value can still be appended.
            if (attributes[1] .Length > 0) {
                if (codeFormat && attributes[3] .Length > 0) {
                    text.Append("<underline>");
                    text.Append(attributes[3]);
                    text.Append(" ");
                    text.Append(attributes[1]);
                    text.Append("</underline>");
                }
                else {
                    text.Append("<underline>");
                    text.Append(attributes[1]);
                    text.Append("</underline>");
                }
            }
            // The timeframe value is read from the slot right after the "Timeframe" key, and only
            // when the list has at least eight entries.
            if (attributes.Contains("Timeframe") && attributes.Count >= 8) {
                text.Append(" ");
                text.Append(attributes[attributes.IndexOf("Timeframe")+1]);
            }

            // Notes are always taken from the last entry of the list, and only when that entry is
            // non-empty.
            if (attributes.Contains("Notes") && attributes[attributes.Count-1] .Length > 0) {
                text.Append(" ,");
                text.Append(attributes[attributes.Count-1]);
            }

            // In code format index 3 was already shown as the code, so the trailing value comes
            // from index 5 instead.
            if (codeFormat) {
                if (attributes.Count >= 6) {
                    text.Append(", ");
                    text.Append(attributes[5]);
                }
            }
            else if (attributes.Count >= 4) {
                text.Append(", ");
                text.Append(attributes[3]);
            }

            FormatElementNoPrefix(elementName, text.ToString());
        }

        private void GetHistoryLists() {
            // These user-defined group UIDs are excluded from the system-defined loop below and
            // formatted separately afterwards.
            var historyGroups = GetUserDefinedHistoryUids();

            // Create strings for old-form user-defined histories.
            var uHistory = new StringBuilder();
            var uActiveHistory = new StringBuilder();

            foreach (var hg in historyGroupList) {
                if (!NeedThisHistoryType(hg.HistoryGroupUid)
                    || historyGroups.Contains(hg.HistoryGroupUid)) {
                    continue;
                }
                // Selects this patient's history rows that belong to the current group.
                var userHistoryList = patientHistoryList.Find("HistoryGroupUid = {0}",
                    hg.HistoryGroupUid);
                // A group is skipped when neither source has a list.
                if (userHistoryList == null
                    && patientDXHistoryList == null) {
                    continue;
                }
                // It is also skipped when both lists exist but are empty.
                if (userHistoryList != null
                    && userHistoryList.Count == 0
                    && patientDXHistoryList != null
                    && patientDXHistoryList.Count == 0) {
                    continue;
                }

                // patientDXHistoryList only affects skipping; formatting runs only when the group
                // has its own history rows.
                if (userHistoryList != null
                    && userHistoryList.Any()) {
                    FormatOrderedSystemDefinedHistoryGroup(userHistoryList, hg);
                }
            }

            // Each user-defined group appends into the same uHistory and uActiveHistory builders.
            // The cast requires asOfDate to have a value and throws otherwise.
            foreach (var userDefinedHistoryGroupGuid in historyGroups) {
                _historyFormatter.FormatUserDedfinedHistory(
                    objectContext,
                    userDefinedHistoryGroupGuid,
                    uHistory,
                    uActiveHistory,
                    patientUid,
                    (DateTime)asOfDate );
            }

            // The UserDefinedHistory element is written only if at least one group appended text.
            if (uHistory.Length > 0) {
                FormatElement(FieldNames.UserDefinedHistory.ToString(), uHistory.ToString());
            }
        }

        private void FormatOrderedSystemDefinedHistoryGroup(IEntityObjectList<PatientHistory> userHistoryList,
            ListHistoryGroup historyGroup) {
            // An ordered history list 
            var patientHistoryItems = new OrderedList();
            var patientActiveHistoryItems = new OrderedList();

            // Keeps rows of this group whose UIDs are not restricted, ordered by
            // QuestionDisplayOrder so the output follows question order.
            var allPatientHistoryItems = userHistoryList
                .Where(ph =>
                    ph.HistoryGroupUid == historyGroup.HistoryGroupUid
                    && !IsRestrictedPatientHistoryUid(ph.PatientHistoryUid))
                .OrderBy(ph => ph.QuestionDisplayOrder);

            // Fills both lists in one pass: active items go into both, inactive items only into
            // the complete list.
            PopulateHistoryDetail(allPatientHistoryItems, patientHistoryItems, patientActiveHistoryItems);

            // Both the active and the complete element are written only when at least one active
            // item exists, so a group with only inactive items writes nothing.
            if (patientActiveHistoryItems.Any()) {
                // "&" becomes "And" before the name is passed to MakeValidXMLNameRemoveSpaces,
                // e.g. "Drugs & Alcohol" becomes "Drugs And Alcohol" first.
                var fieldName = historyGroup.Name.Replace("&", "And");
                FormatSystemDefinedActiveHistory(
                    fieldName,
                    patientActiveHistoryItems,
                    userHistoryList,
                    historyGroup );

                FormatSystemDefinedCompleteHistory(
                    fieldName,
                    patientHistoryItems,
                    historyGroup );
            }

            // Pregnancy tables are fetched for the pregnancy group whether or not any list element
            // was written.
            if (historyGroup.HistoryGroupUid == SystemGuid.HistoryGroupPregnancyHistory) {
                GetPregnancyTables();
            }
        }

        private void PopulateHistoryDetail(IOrderedEnumerable<PatientHistory> patientHistoryItems,
            OrderedList historyList,
            OrderedList activeHistoryList ) {
            // We iterate through the items in order of processing
            foreach (var patientHistory in patientHistoryItems) {
                // Private-visit rows are dropped unless rpnOptions allows them. VisitUid is tested
                // first, so Visit is never read for rows that have no visit.
                if (patientHistory.VisitUid != Guid.Empty
                    && patientHistory.Visit.VisitTypeUid == SystemGuid.VisitType_Private
                    && (rpnOptions == null || !rpnOptions.ShowPrivateVisits)) {
                    // Skip this visit is this is a private visit.
                    continue;
                }
                // Each question UID is taken once, so PopulatePatientHistoryDetailLists gathers
                // all answers to a question into a single line.
                var questionUids = patientHistory.PatientHistoryDetailPatientHistory
                    .OrderBy(
                        phd => phd.QuestionDisplayOrderNull
                    )
                    .Select(phd => phd.QuestionUid).Distinct();
                foreach (var questionUid in questionUids) {
                    // Question names are always underlined here, and the returned string is not
                    // used.
                    PopulatePatientHistoryDetailLists(questionUid, patientHistory, true, historyList, activeHistoryList);
                }
            }
        }

        private void FormatSystemDefinedActiveHistory(string fieldName,
            OrderedList activeHistoryList,
            IEntityObjectList<PatientHistory> userHistoryList,
            ListHistoryGroup historyGroup ) {
            // These tags are ordered by the way they have been laid
            // out on screen in the V5 version.
            // First list the ordered active history.
            writer.WriteStartElement(Prefix + MakeValidXMLNameRemoveSpaces(fieldName));
            // Opens the element named after the group; the active items are written inside it
            // before any table.
            FormatElementList(activeHistoryList.Values.ToList());
            // A configured table in historyTables takes priority; DisplayTypeID 2 instead triggers
            // GatherHistoryTable for the group.
            if (historyTables.ContainsKey(historyGroup.HistoryGroupUid)) {
                var tableParms = historyTables[historyGroup.HistoryGroupUid];
                FormatHistoryCollection(
                    historyGroup.HistoryGroupUid,
                    tableParms.questionTitle,
                    tableParms.answerTitle,
                    tableParms.activeTitle);
            }
            else if (historyGroup.DisplayTypeID == 2) {
                GatherHistoryTable(userHistoryList, historyGroup.HistoryGroupUid);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Skipped when there are no items or when the group is in gatherHistoryTables, whose rows
        /// are written as a gathered table instead.
        /// </summary>
        private void FormatSystemDefinedCompleteHistory(string fieldName,
            OrderedList historyList,
            ListHistoryGroup historyGroup ) {
            // Then list the complete history...
            if (historyList.Count <= 0
                || gatherHistoryTables.Contains(historyGroup.HistoryGroupUid)) {
                return;
            }
            // The "Complete" element lists every item, with inactive ones already struck through.
            writer.WriteStartElement(Prefix + "Complete" + MakeValidXMLNameRemoveSpaces(fieldName));
            {
                FormatElementList(historyList.Values.ToList());

                if (historyTables.ContainsKey(historyGroup.HistoryGroupUid)) {
                    var tableParms = historyTables[historyGroup.HistoryGroupUid];
                    FormatHistoryCollection(
                        historyGroup.HistoryGroupUid,
                        tableParms.questionTitle,
                        tableParms.answerTitle,
                        tableParms.activeTitle);
                }
            }
            writer.WriteEndElement();
        }

        private string PopulatePatientHistoryDetailLists(Guid questionUid,
            PatientHistory patientHistory,
            bool userUnderline,
            OrderedList patientHistoryItems,
            OrderedList patientActiveHistoryItems)
        {
            // Details for this question that have a question or an answer name, sorted by
            // AnswerName so answers appear alphabetically.
            var patientHistoryElements =
                patientHistory.PatientHistoryDetailPatientHistory
                    .OrderBy(d => d.AnswerName)
                    .Where(d => (!string.IsNullOrEmpty(d.QuestionName) || !string.IsNullOrEmpty(d.AnswerName))
                                && d.QuestionUid == questionUid);

            var question = string.Empty;
            var answerNames = new StringBuilder();
            // -1 remains the key when no detail carries a display order.
            var displayOrder = -1;

            foreach (var phd in patientHistoryElements)
            {
                // The first non-empty question name wins; later rows only add answers.
                if (string.IsNullOrEmpty(question) && !string.IsNullOrEmpty(phd.QuestionName))
                {
                    question = phd.QuestionName;
                }

                // The first non-null QuestionDisplayOrder among the details becomes the list key.
                if (displayOrder == -1)
                {
                    if (phd.QuestionDisplayOrderNull != null)
                    {
                        displayOrder = phd.QuestionDisplayOrder;
                    }
                }

                // Rows without an answer add only the question and the order.
                if (string.IsNullOrEmpty(phd.AnswerName))
                {
                    continue;
                }

                // Answers are comma-separated. For example, "Smoking" with answers "Daily" and
                // "Cigarettes" gives "<underline>Smoking</underline> Cigarettes, Daily".
                if (answerNames.Length > 0)
                {
                    answerNames.Append(", ");
                }

                answerNames.Append(phd.AnswerName);
            }

            var questionAndAnswer = new StringBuilder();
            if (!string.IsNullOrEmpty(question))
            {
                if (userUnderline)
                {
                    questionAndAnswer.Append("<underline>");
                }
                questionAndAnswer.Append(question);
                if (userUnderline)
                {
                    questionAndAnswer.Append("</underline>");
                }
            }

            if (answerNames.Length > 0)
            {
                questionAndAnswer.Append(" ").Append(answerNames.ToString());
            }

            // Notes and the private banner are added only when a question or an answer produced
            // text, so an empty line stays empty.
            if (questionAndAnswer.Length > 0 && !string.IsNullOrEmpty(patientHistory.Notes))
            {
                questionAndAnswer.Append(" ").Append(patientHistory.Notes);
            }

            // Rows from private visits get here only when rpnOptions allowed them, and they are
            // marked with privateBanner.
            if (questionAndAnswer.Length > 0 &&
                patientHistory.Visit != null && patientHistory.Visit.VisitTypeUid == SystemGuid.VisitType_Private)
            {
                questionAndAnswer.Append(" ").Append(privateBanner);
            }

            var historyElementValue = questionAndAnswer.ToString();

            if (questionAndAnswer.Length > 0)
            {
                // An item with no inactive date, or one made inactive after asOfDate, counts as
                // active. If asOfDate is null, any inactive date makes the item inactive.
                if (!patientHistory.InactiveDate.HasValue
                    || (asOfDate.HasValue && patientHistory.InactiveDate > asOfDate))
                {
                    // Active items go into both lists under the same display-order key.
                    patientHistoryItems.AddUnique(displayOrder, historyElementValue);
                    patientActiveHistoryItems.AddUnique(displayOrder, historyElementValue);
                }
                else
                {
                    // Inactive items appear only in the complete list, struck through.
                    patientHistoryItems.AddUnique(displayOrder, FormatWithStrikethru(historyElementValue));
                }
            }

            // The returned text is never struck through, even for inactive items.
            return historyElementValue;
        }

        private bool ListHasDisplayOrder(IEntityObjectList<ListQuestion> questions) {
            // Looks through the list of questions to see if any are legitimately
            // ordered.  Some seeded lists are not and we need to be prepared for that.
            var retVal = false;

            // Needs at least two questions. It returns true only if some non-zero order differs
            // from the first question's. Orders [0,0,0] or [3,0,3] give false; [0,3] gives true.
            if (questions.Count > 1) {
                var itemDisplayOrder = questions[0].DisplayOrder;
                foreach (var q in questions) {
                    if (q.DisplayOrder != 0 && q.DisplayOrder != itemDisplayOrder) {
                        retVal = true;
                        break;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Question-driven variant: for every history, it formats the answers to each listed
        /// question and then the answers without a question into SortedLists.
        /// </summary>
        private void FormatOrderedSystemDefinedHistoryGroup(IEntityObjectList<PatientHistory> patientHistoryList,
            IEntityObjectList<ListQuestion> questions,
            ListHistoryGroup historyGroup ) {
            // Need two lists to track the complete and the active history
            var patientHistoryItems = new SortedList<int, string>();
            var patientActiveHistoryItems = new SortedList<int, string>();
            // The counter starts at 1 and is passed by ref to every FormatHistoryListDetails call,
            // so its value carries across questions and histories.
            var uniqueCount = 1;

            foreach (var patientHistory in patientHistoryList) {
                // This check tests Visit for null directly rather than VisitUid.
                if (patientHistory.Visit != null
                    && patientHistory.Visit.VisitTypeUid == SystemGuid.VisitType_Private
                    && (rpnOptions == null || !rpnOptions.ShowPrivateVisits)) {
                    // Skip this visit is this is a private visit.
                    continue;
                }
                if (IsRestrictedPatientHistoryUid(patientHistory.PatientHistoryUid)) {
                    continue;
                }

                var questionAndAnswer = new StringBuilder("");
                var userUnderline = true;

                foreach (var q in questions) {
                    // Gets this history's detail rows for one question, sorted by answer name.
                    var patientHistoryElements =
                        patientHistory.PatientHistoryDetailPatientHistory.Find(
                            "QuestionUid", q.QuestionUid);
                    patientHistoryElements.Sort("AnswerName", SortDirection.Ascending);
                    // The builder is cleared before each question so text does not carry over from
                    // the previous one.
                    questionAndAnswer.Length = 0;
                    FormatHistoryListDetails(patientHistoryElements,
                        questionAndAnswer,
                        userUnderline,
                        patientHistory,
                        historyGroup,
                        patientHistoryItems,
                        patientActiveHistoryItems,
                        ref uniqueCount);
                }

                // Some History sheets that were not added with a question.
                // Tag to the end of the list without an order,  or a very large number.
                var noQuestionPatientHistoryElements =
                    patientHistory.PatientHistoryDetailPatientHistory.Find(
                        "QuestionUid", null);
                // Details with a null QuestionUid are formatted last for each history, after all
                // listed questions.
                noQuestionPatientHistoryElements.Sort("AnswerName", SortDirection.Ascending);
                questionAndAnswer.Length = 0;
                userUnderline = true;

                FormatHistoryListDetails(noQuestionPatientHistoryElements,
                    questionAndAnswer,
                    userUnderline,
                    patientHistory,
                    historyGroup,
                    patientHistoryItems,
                    patientActiveHistoryItems, ref uniqueCount);
            }

            // As in the other overload, nothing is written unless at least one active item exists.
            if (patientActiveHistoryItems.Count > 0) {
                // Now we're ready to format the list.
                var fieldName = historyGroup.Name.Replace("&", "And");
                writer.WriteStartElement(Prefix + MakeValidXMLNameRemoveSpaces(fieldName));
                FormatElementList(patientActiveHistoryItems.Values.ToList());
                // A configured table wins; otherwise groups listed in gatherHistoryTables get the
                // full patientHistoryList gathered into a table.
                if (historyTables.ContainsKey(historyGroup.HistoryGroupUid)) {
                    var tableParms = historyTables[historyGroup.HistoryGroupUid];
                    FormatHistoryCollection(
                        historyGroup.HistoryGroupUid,
                        tableParms.questionTitle,
                        tableParms.answerTitle,
                        tableParms.activeTitle);
                } else if (gatherHistoryTables.Contains(historyGroup.HistoryGroupUid)) {
                    GatherHistoryTable(patientHistoryList, historyGroup.HistoryGroupUid);
                }

                writer.WriteEndElement();
                // Gathered groups get no "Complete" element.
                if (patientHistoryItems.Count > 0
                    && !gatherHistoryTables.Contains(historyGroup.HistoryGroupUid)) {
                    // Then list the complete history.
                    writer.WriteStartElement(Prefix + "Complete" + MakeValidXMLNameRemoveSpaces(fieldName));
                    FormatElementList(patientHistoryItems.Values.ToList());
                    if (historyTables.ContainsKey(historyGroup.HistoryGroupUid)) {
                        var tableParms = historyTables[historyGroup.HistoryGroupUid];
                        FormatHistoryCollection(
                            historyGroup.HistoryGroupUid,
                            tableParms.questionTitle,
                            tableParms.answerTitle,
                            tableParms.activeTitle);
                    }

                    writer.WriteEndElement();
                }
            }

            // Pregnancy tables are fetched for the pregnancy group even when no list was written.
            if ( historyGroup.HistoryGroupUid == SystemGuid.HistoryGroupPregnancyHistory ) {
                GetPregnancyTables();
            }
        }

        // ReSharper disable once InconsistentNaming
        private void FormatUnorderedSystemDefinedHistoryGroup(ListHistoryGroup historyGroup, 
            IEntityObjectList<ListQuestion> questions ) {
            // An old style history.  Items are more unstructured.
            var historyElementText = new StringBuilder();
            // Unordered variant: groups ViewPatientHistory rows by history UID into rows of a
            // question plus its answers, writes each row as a list, and then writes a two-column
            // table.
            var historyElementString = new StringBuilder();

            // Holds the table header titles filled in by GetHeadersForSystemHTable.
            var historyElements = new List<string>();

            // Construct a query for the PatientHistory / History elements for which 
            // this symptom has answers.  The query will cache it's local results in
            // the current patientContext - so the list disappears at the end of the 
            // ConvertUtil Call.
            var fetch = new FetchSpecification(typeof(ViewPatientHistory));

            const string qualifierFormat = "HistoryGroupUid = '{0}'";
            // Selects ViewPatientHistory rows of this group from objectContext's local objects.
            fetch.Qualifier =
                Qualifier.Format(string.Format(qualifierFormat, historyGroup.HistoryGroupUid));
            var historyList =
                (IEntityObjectList<ViewPatientHistory>)objectContext.GetLocalObjects(fetch);

            // Retrieve the patient history items for this symptom and format them
            // as a cell in a column.
            var patientHistoryList = _historyFormatter.FilterInvalidAnswerRows(historyList)
                .OrderBy(x => x.PatientHistoryUid)
                .ThenBy(x => x.QuestionName)
                .ThenBy(x => x.AnswerName)
                .ToList();

            // The group element is written only when at least one valid row remains.
            if (patientHistoryList != null
                && patientHistoryList.Count > 0) {
                var fieldName = historyGroup.Name.Replace("&", "And");
                writer.WriteStartElement(Prefix + MakeValidXMLNameRemoveSpaces(fieldName));

                var historyStrings = new ArrayList();
                var patientHistoryUid = Guid.Empty;
                var localTableOfStrings = new List<List<string>>();

                // Get the table headers configured for this history group (table).
                GetHeadersForSystemHTable(historyGroup, historyElements);

                // Sorting by PatientHistoryUid keeps all rows of one history together, so a change
                // of UID marks the end of the previous row.
                foreach (var history in patientHistoryList) {
                    if (patientHistoryUid != history.PatientHistoryUid) {
                        // Flushes the finished row before starting a new one; nothing is flushed
                        // on the first row.
                        if (historyStrings.Count > 0) {
                            // Completed table row: format and save it.
                            historyElementText.Append(SemicolonSeparatedList(historyStrings));
                            historyElementString.Append(NewLineSeparatedList(historyStrings));

                            historyElementText.Append(newlineInXml);
                            historyElementText.Append(newlineInXml);

                            localTableOfStrings.Add(FormatSystemDefHistoryTableRow(historyStrings));

                            // clear the history row information because
                            // the next item is a new history row.
                            historyStrings = new ArrayList();
                        }

                        patientHistoryUid = history.PatientHistoryUid;

                        // Append the question to the new row.
                        if (!string.IsNullOrEmpty(history.QuestionName)) {
                            // The question is added only once per row, as its first entry, and
                            // only if it has a name.
                            historyStrings.Add(history.QuestionName);
                        }
                    }

                    // Some lists don't have answers.
                    var hasAnswer = !string.IsNullOrEmpty(history.AnswerName);
                    var hasNotes = !string.IsNullOrEmpty(history.Notes);

                    // Append the answer and notes for the row.
                    if (hasAnswer) {
                        // A row's notes are appended to its answer, e.g. "Yes" plus notes "since
                        // childhood" becomes "Yes since childhood". Rows without an answer drop
                        // their notes.
                        if (hasNotes) {
                            historyStrings.Add(history.AnswerName + " " + history.Notes);
                        }
                        else {
                            historyStrings.Add(history.AnswerName);
                        }
                    }
                }

                // There may be a row or two left over at the end of the loop.
                // Save that data.
                if (historyStrings.Count > 0) {
                    // The final row is flushed here, because no UID change follows it.
                    historyElementText.Append(SemicolonSeparatedList(historyStrings));
                    historyElementString.Append(NewLineSeparatedList(historyStrings));

                    historyElementText.Append(newlineInXml);
                    historyElementText.Append(newlineInXml);

                    localTableOfStrings.Add(FormatSystemDefHistoryTableRow(historyStrings));

                    //clear the history row information.
                    historyStrings = new ArrayList();
                }

                // Each row is written as an element list before the table element.
                foreach (var row in localTableOfStrings) {
                    FormatElementList(row.ToList());
                }

                if (localTableOfStrings.Count > 0) {
                    writer.WriteStartElement("Table");
                    // Each header gets the fixed width 15.
                    var width = 15;
                    var headers = new List<string>();
                    // Header attributes are passed as key/value pairs: _fieldName with the title,
                    // then "Width" with its value.
                    foreach (var header in historyElements) {
                        headers.Add(_fieldName);
                        headers.Add(header);
                        headers.Add("Width");
                        headers.Add(width.ToString());
                        FormatElementNoPrefix("Header", "", headers);
                        headers.Clear();
                    }

                    foreach (var row in localTableOfStrings) {
                        // Rows with no entries are left out of the table.
                        if (row.Count > 0)
                        {
                            writer.WriteStartElement("Row");
                            foreach (var column in row)
                            {
                                FormatElementNoPrefix("Column", column);
                            }
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Makes a two-column row. For example, ["Smoking","Daily","Cigarettes"] becomes "Smoking"
        /// plus the semicolon list of "Daily" and "Cigarettes". The first entry is removed from the
        /// caller's list, and if a row has no question, its first answer becomes column one.
        /// </summary>
        private List<string> FormatSystemDefHistoryTableRow( ArrayList strings ) {

            var retVal = new List<string>();
            if ( strings.Count > 0 ) {
                retVal.Add( (string)strings.ToArray()[ 0 ] );
                strings.RemoveAt( 0 );
            }

            // An empty input still yields one entry, the semicolon list of nothing.
            retVal.Add( SemicolonSeparatedList( strings ) );

            return retVal;
        }

        private void GetHeadersForSystemHTable(ListHistoryGroup historyGroup,
            List<string> headersList ) {
            // "Question" and "Answer" are used when the group has no header configured.
            headersList.Add(string.IsNullOrEmpty(historyGroup.QuestionHeader)
                ? "Question" : historyGroup.QuestionHeader);
            headersList.Add(string.IsNullOrEmpty(historyGroup.AnswerHeader)
                ? "Answer" : historyGroup.AnswerHeader);
        }
    }
}
