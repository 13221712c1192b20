/*
 * Writes a patient's diagnosis and problem history as XML through the shared writer, in a section
 * for the current state and, when a visit is in scope, a section for the state before that visit.
 * FormatDxProblems is the entry point. It calls FormatDxProblemsCurrent on
 * patientAllDXHistoryList, then passes the result of GetBeforeVisitDxHistoryList to
 * FormatBeforeVisitDx. Both formatters make two passes. The first finds bare codes to suppress,
 * and the second filters, dedupes by combined code and writes Item elements, a Table built by
 * FormatActiveDxTableHeaders and, without codes, a names-only section. They read shared state from
 * the partial class: withinVisit, withinVisitUid, asOfDate, rpnOptions, pdc, Prefix and the open
 * writer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml.Serialization;
using Neo.Core;
using log4net;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;

namespace FrameworkBO.Util.DataFormatters
{
    public partial class HistoryContentSource : ContentSourceBase
    {
        /// <summary>
        /// Builds, for each entry in the patient's full history, the latest version of its
        /// diagnosis group recorded outside the current visit and active on or before asOfDate.
        /// Together these describe the state as it stood before this visit.
        /// </summary>
        private List<PatientProblemDiagnosisHistory> GetBeforeVisitDxHistoryList()
        {
            // With no visit in scope there is nothing to compare against, so callers get an empty
            // list rather than null.
            if (!withinVisit)
            {
                return new List<PatientProblemDiagnosisHistory>();
            }
            var beforeVisitList = new List<PatientProblemDiagnosisHistory>();
            // Entries that share a GroupingUid each add the same pick; FormatBeforeVisitDx later
            // drops repeats by combined code.
            patientAllDXHistoryList.ToList().ForEach(dxHistory =>
            {
                // Loads every version of the entry's group as of asOfDate, so edits made inside
                // the visit also appear and are filtered next.
                var dxGroup = pdc.GetGroupHistoryList(dxHistory.GroupingUid, asOfDate).ToList();
                // Excludes versions from the current visit and picks the newest remaining one;
                // Sequence breaks ties between versions with the same ActiveDate.
                var previousDx = dxGroup
                    .Where(item => item.VisitUid != withinVisitUid && item.ActiveDate <= asOfDate)
                    .OrderByDescending(item => item.ActiveDate)
                    .ThenByDescending(item => item.Sequence)
                    .FirstOrDefault();
                // A group whose only versions come from the current visit, or that starts after
                // asOfDate, has no before-visit state and is left out.
                if (previousDx != null)
                {
                    beforeVisitList.Add(previousDx);
                }
            });


            return beforeVisitList;
        }

        /// <summary>
        /// Entry point for one diagnosis item: always writes the current section, then the
        /// before-visit section only inside a visit. itemName sets the element names, skipInactive
        /// keeps only active or status-less entries, and includeCodes adds the Code column and the
        /// "WithCodes" element suffix.
        /// </summary>
        private void FormatDxProblems(string itemName, bool skipInactive, bool includeCodes)
        {
            FormatDxProblemsCurrent(itemName, skipInactive, includeCodes);

            if (withinVisit)
            {
                // Runs after the current section has been fully written and closed, so the two
                // sections come out as sibling elements.
                FormatBeforeVisitDx(GetBeforeVisitDxHistoryList(), itemName, skipInactive, includeCodes);
            }
        }

        /// <summary>
        /// Writes the current-state section: an element named Prefix+itemName (plus "WithCodes")
        /// holding a List of Item elements and a Table with one row per written entry, followed by
        /// a separate names-only section when codes are off. If no entry survives the filters, only
        /// the names-only section can appear.
        /// </summary>
        private void FormatDxProblemsCurrent(string itemName, bool skipInactive, bool includeCodes)
        {
            // Label/value pairs for one Item element, cleared and refilled for each entry.
            var activeAttributeList = new List<string>();
            var activeRowList = new List<string[]>();
            // Display strings for non-problem entries, deduped, written by FormatDxNamesOnly at
            // the end.
            var namesOnlyList = new List<string>();
            // One label/value array per written entry; the table rows are rendered from these
            // after the List element is closed.
            var changedList = new List<string[]>();
            var lastChangeDate = DateTime.MinValue;

            //  generate the content for the selected list
            if (patientAllDXHistoryList != null &&
                (patientAllDXHistoryList.Count > 0))
            {
                // Stays true until the first entry is written; that entry opens the outer element
                // and its List child.
                bool firstList = true;

                // Every distinct non-empty combined code among the entries that pass the status,
                // restriction and private-visit filters.
                var shortcodes = new List<string>();
                // Combined codes of entries that have no Code10 value.
                var bareCodes = new List<string>();
                // Bare codes that also appear after a dash inside another combined code; entries
                // with exactly that code are left out of the output.
                var problemCodes = new List<string>();

                // Combined codes already written, so each code is written once and the first entry
                // in list order wins.
                var excludeCodes = new List<string>();

                if (patientAllDXHistoryList != null &&
                    patientAllDXHistoryList.Any())
                {
                    foreach (var dxHistory in patientAllDXHistoryList)
                    {
                        // With skipInactive set, an entry is kept only when it has no status uid
                        // or its status is active; a null ProblemStatus with a non-empty uid fails
                        // the pattern and is dropped.
                        if (!skipInactive || dxHistory.ProblemStatusUid == Guid.Empty || dxHistory.ProblemStatus is
                                { ActiveStatus: true })
                        {
                            if (IsRestrictedPatientDXHistoryUid(dxHistory.PK))
                            {
                                continue;
                            }
                            // Private-visit entries are hidden unless options exist and
                            // ShowPrivateVisits is on; a null rpnOptions hides them.
                            if (rpnOptions == null || !rpnOptions.ShowPrivateVisits)
                            {
                                if (dxHistory?.Visit != null && dxHistory.Visit.VisitTypeUid == SystemGuid.VisitType_Private)
                                {
                                    continue;
                                }
                            }
                            var shortcode = CombineDXCodes(dxHistory);
                            if (!string.IsNullOrEmpty(shortcode))
                            {
                                if (!shortcodes.Contains(shortcode))
                                {
                                    shortcodes.Add(shortcode);
                                }
                                // An entry with no Code10 marks its combined code as bare, a
                                // candidate for suppression below.
                                if ((string.IsNullOrEmpty(dxHistory.Code10)) && (!bareCodes.Contains(shortcode)))
                                {
                                    bareCodes.Add(shortcode);
                                }
                            }

                        }
                    }
                    // Example: if bareCodes holds "X1" and shortcodes holds "Y2-X1", then "X1"
                    // goes into problemCodes and entries whose combined code is exactly "X1" are
                    // not written. A bare code can be added once per matching combined code, which
                    // Contains tolerates.
                    foreach (string bareCode in bareCodes)
                    {
                        foreach (var shortCode in shortcodes)
                        {
                            // This pass has no asOfDate check, so a combined code from an entry
                            // dated after asOfDate can still suppress a bare code.
                            if (shortCode.Contains("-" + bareCode))
                            {
                                problemCodes.Add(bareCode);
                            }
                        }
                    }
                    // Second pass: applies the same filters as the first, plus the asOfDate cutoff
                    // inside a visit, then writes what remains.
                    foreach (var dxHistory in patientAllDXHistoryList)
                    {
                        if (!skipInactive || dxHistory.ProblemStatusUid == Guid.Empty || dxHistory.ProblemStatus is
                                { ActiveStatus: true })
                        {
                            // Inside a visit, entries that become active after asOfDate belong to
                            // a later state and are left out.
                            if (withinVisit && dxHistory.ActiveDate > asOfDate)
                            {
                                continue;
                            }
                            if (IsRestrictedPatientDXHistoryUid(dxHistory.PK))
                            {
                                continue;
                            }
                            var isPrivate = false;
                            if (rpnOptions == null || !rpnOptions.ShowPrivateVisits)
                            {
                                if (dxHistory?.Visit != null && dxHistory.Visit.VisitTypeUid == SystemGuid.VisitType_Private)
                                {
                                    isPrivate = true;
                                    continue;
                                }
                            }
                            var shortcode = CombineDXCodes(dxHistory);
                            // The key is the combined code, so entries whose combined code is
                            // empty share one key and only the first of them is written.
                            if (!excludeCodes.Contains(shortcode) && !problemCodes.Contains(shortcode))
                            {
                                excludeCodes.Add(shortcode);
                                // The outer element gets a ChangeDate attribute only when the
                                // first written entry has a RecordDateTime; later entries never
                                // set it.
                                if (firstList)
                                {
                                    // The "WithCodes" suffix keeps the wider ten-slot layout under
                                    // a separate element name from the eight-slot one.
                                    if (includeCodes)
                                    {
                                        writer.WriteStartElement(Prefix + itemName + "WithCodes");
                                    }
                                    else
                                    {
                                        writer.WriteStartElement(Prefix + itemName);
                                    }
                                    if (dxHistory.RecordDateTimeNull.HasValue)
                                    {
                                        FormatDateTimeAttributeString("ChangeDate", dxHistory.RecordDateTimeNull.Value);
                                        lastChangeDate = dxHistory.RecordDateTimeNull.Value;
                                    }

                                    // Items are written inside this List; it is closed after the
                                    // loop, before the Table begins.
                                    writer.WriteStartElement("List");
                                    firstList = false;
                                }

                                activeAttributeList.Clear();
                                // Row layout as label/value pairs: without codes [Diagnosis, name,
                                // Status, status, Timeframe, " ", Notes, notes]; with codes a Code
                                // pair is inserted at slots 2 and 3, giving ten slots.
                                var changed = new string[8];
                                if (includeCodes)
                                {
                                    changed = new string[10];
                                }
                                activeAttributeList.Add("Diagnosis");
                                changed[0] = "Diagnosis";
                                if (isPrivate)
                                {
                                    activeAttributeList.Add(dxHistory.Name + " (Information from Private Visit).  ");
                                    changed[1] = dxHistory.Name + " (Information from Private Visit).  ";
                                }
                                else
                                {
                                    activeAttributeList.Add(dxHistory.Name);
                                    changed[1] = dxHistory.Name;
                                }
                                if (includeCodes)
                                {
                                    activeAttributeList.Add("Code");
                                    changed[2] = "Code";
                                    shortcode = CombineDXCodes(dxHistory);
                                    if (!string.IsNullOrEmpty(shortcode))
                                    {
                                        activeAttributeList.Add(shortcode);
                                        changed[3] = shortcode;
                                    }
                                    else
                                    {
                                        activeAttributeList.Add(" ");
                                        changed[3] = " ";
                                    }
                                }
                                // Status pair position: slots 2 and 3 without codes, 4 and 5 with
                                // codes.
                                var start = includeCodes ? 4 : 2;

                                activeAttributeList.Add("Status");
                                changed[start] = "Status";

                                // An entry with no status uid or no loaded status shows " ", which
                                // the names-only step later treats as blank.
                                var status = dxHistory.ProblemStatusUid != Guid.Empty && dxHistory.ProblemStatus != null
                                    ? dxHistory.ProblemStatus.Name
                                    : " ";

                                start = includeCodes ? 5 : 3;
                                activeAttributeList.Add(status);
                                changed[start] = status;

                                // RecordDateTime goes only into the Item attributes, never into
                                // the row array, so the table has no date column.
                                if (dxHistory.RecordDateTimeNull.HasValue)
                                {
                                    activeAttributeList.Add("RecordDateTime");
                                    activeAttributeList.Add(dxHistory.RecordDateTimeNull.Value.ToShortDateString());
                                }
                                // Timeframe is always a placeholder " ", so the Timeframe column
                                // is blank on every row.
                                if (includeCodes)
                                {
                                    changed[6] = "Timeframe";
                                    changed[7] = " ";
                                    changed[8] = "Notes";
                                }
                                else
                                {
                                    changed[4] = "Timeframe";
                                    changed[5] = " ";
                                    changed[6] = "Notes";
                                }
                                // Notes count only if something remains after removing CRLF pairs;
                                // e.g. "\r\n\r\n" counts as empty, so the row shows " " and the
                                // Item gets no Notes attributes.
                                if ((dxHistory.Notes?.Length > 0) && (dxHistory.Notes.Replace("\r\n", "").Length > 0))
                                {
                                    activeAttributeList.Add("Notes");
                                    activeAttributeList.Add(dxHistory.Notes);
                                    if (includeCodes)
                                    {
                                        changed[9] = dxHistory.Notes;
                                    }
                                    else
                                    {
                                        changed[7] = dxHistory.Notes;
                                    }

                                }
                                else
                                {
                                    if (includeCodes)
                                    {
                                        changed[9] = " ";
                                    }
                                    else
                                    {
                                        changed[7] = " ";
                                    }
                                }
                                changedList.Add(changed);
                                // Writes this entry's Item inside the open List, with the pairs
                                // that were filled, so Items can carry different attribute sets.
                                FormatDxAttributesAsElement("Item", activeAttributeList);
                                if (withinVisit && itemName.StartsWith("Active") && dxHistory.ActiveDate < asOfDate && (!dxHistory.InactiveDate.HasValue || dxHistory.InactiveDate > asOfDate))
                                {
                                    string[] activeRow = new string[6];
                                    if (includeCodes)
                                    {
                                        activeRow = new string[8];
                                    }
                                    if (includeCodes)
                                    {
                                        activeRow[0] = changed[0];
                                        activeRow[1] = changed[1];
                                        activeRow[2] = changed[2];
                                        activeRow[3] = changed[3];
                                        activeRow[4] = changed[6];
                                        activeRow[5] = changed[7];
                                        activeRow[6] = changed[8];
                                        activeRow[7] = changed[9];
                                    }
                                    else
                                    {
                                        activeRow[0] = changed[0];
                                        activeRow[1] = changed[1];
                                        activeRow[2] = changed[4];
                                        activeRow[3] = changed[5];
                                        activeRow[4] = changed[6];
                                        activeRow[5] = changed[7];
                                    }
                                    activeRowList.Add(activeRow);
                                }

                                // Only diagnoses that are not patient problems go to the
                                // names-only list.
                                if (!dxHistory.IsPatientProblem)
                                {
                                    // A blank status adds nothing; otherwise it is appended after
                                    // a comma, e.g. description "Fracture" with status "Resolved"
                                    // becomes "Fracture, Resolved".
                                    status = string.IsNullOrWhiteSpace(status) ? "" : ", " + status;
                                    var itemString = dxHistory.CodeDescription;
                                    if (isPrivate)
                                    {
                                        itemString = dxHistory.CodeDescription + " (Information from Private Visit).  ";
                                    }
                                    // Identical description-plus-status strings are listed once,
                                    // even when their combined codes differ.
                                    if (!namesOnlyList.Contains(itemString + status))
                                    {
                                        namesOnlyList.Add(itemString + status);
                                    }
                                }
                            }
                        }
                    }
                }

                //  finish the element started if we found any active dx problems
                if (!firstList)
                {
                    //  close list element
                    writer.WriteEndElement();

                    //  ---------------------------------
                    //  format the table in a seperate method
                    //  ---------------------------------
                    if (changedList.Count > 0)
                    {
                        // Opens a Table element and writes the headers; includeActive true adds
                        // the Status header to match the status pair kept in these rows. The Table
                        // stays open for the rows and is closed after them.
                        FormatActiveDxTableHeaders(true, includeCodes);
                        foreach (var subList in changedList)
                        {
                            writer.WriteStartElement(FieldNames.Row.ToString());
                            // toggle marks whether the next item is a value: labels at even slots
                            // are passed over and each value at an odd slot becomes one Column.
                            var toggle = false;
                            var skip = false;
                            foreach (var item in subList)
                            {
                                // Drops the item that follows a "RecordDateTime" label, i.e. its
                                // date value, and restarts the label/value alternation.
                                if (skip)
                                {
                                    skip = false;
                                    toggle = false;
                                    continue;
                                }
                                // The row arrays never carry a RecordDateTime pair, so this branch
                                // only fires if a value itself equals that text.
                                if (item != null && item.Equals("RecordDateTime"))
                                {
                                    skip = true;
                                    toggle = false;
                                    continue;
                                }
                                // Null or empty values are written as " " so every row keeps one
                                // Column per header. Example without codes: name, status, " ",
                                // notes, matching Diagnosis, Status, Timeframe, Notes.
                                if (toggle)
                                {
                                    if (item != null && item.Length > 0)
                                    {
                                        FormatElementNoPrefix(FieldNames.Column.ToString(), item);
                                    }
                                    else
                                    {
                                        FormatElementNoPrefix(FieldNames.Column.ToString(), " ");
                                    }
                                    toggle = false;
                                }
                                else
                                {
                                    toggle = true;
                                }
                            }
                            writer.WriteEndElement();
                        }
                        // Closes the Table opened by FormatActiveDxTableHeaders.
                        writer.WriteEndElement();
                    }

                    // Closes the outer element opened by the first written entry.
                    writer.WriteEndElement();
                }
            }
            // The names-only section is written only without codes and comes after the outer
            // element is closed, so it is a sibling of it.
            if (!includeCodes && (namesOnlyList.Count > 0))
            {
                FormatDxNamesOnly(itemName, "", namesOnlyList);
            }
        }

        /// <summary>
        /// Writes the before-visit section for the given entries: an element named
        /// Prefix+itemName+"BeforeVisit" (or "BeforeVisitWithCodes") holding a List and a Table,
        /// plus a names-only "BeforeVisit" section when codes are off. Unlike the current section,
        /// an entry is written only when the item name starts with "Active" and the entry was
        /// active at asOfDate.
        /// </summary>
        private void FormatBeforeVisitDx(List<PatientProblemDiagnosisHistory> beforeVisitDxList, string itemName, bool skipInactive, bool includeCodes)
        {
            var activeRowList = new List<string[]>();
            var namesOnlyList = new List<string>();
            // Item attribute lists for the entries that pass the active-at-asOfDate check, kept so
            // the List can be written after all filtering is done.
            var attributeLists = new List<List<string>>();
            var lastChangeDate = DateTime.MinValue;
            //  generate the content for the selected list
            if (beforeVisitDxList != null &&
                (beforeVisitDxList.Count > 0))
            {

                var shortcodes = new List<string>();
                var bareCodes = new List<string>();
                var problemCodes = new List<string>();

                var excludeCodes = new List<string>();

                if (beforeVisitDxList != null &&
                    beforeVisitDxList.Any())
                {
                    // First pass: same suppression of bare codes as in the current section,
                    // applied to the before-visit entries.
                    foreach (var pdHistory in beforeVisitDxList)
                    {
                        if (!skipInactive || pdHistory.ProblemStatusUid == Guid.Empty || pdHistory.ProblemStatus is
                            { ActiveStatus: true })
                        {
                            if (IsRestrictedPatientDXHistoryUid(pdHistory.PK))
                            {
                                continue;
                            }
                            if (rpnOptions == null || !rpnOptions.ShowPrivateVisits)
                            {
                                if (pdHistory?.Visit != null &&
                                    pdHistory.Visit.VisitTypeUid == SystemGuid.VisitType_Private)
                                {
                                    continue;
                                }
                            }
                            var shortcode = CombineDXCodes(pdHistory);
                            if (!string.IsNullOrEmpty(shortcode))
                            {
                                if (!shortcodes.Contains(shortcode))
                                {
                                    shortcodes.Add(shortcode);
                                }
                                if ((string.IsNullOrEmpty(pdHistory.Code10)) && (!bareCodes.Contains(shortcode)))
                                {
                                    bareCodes.Add(shortcode);
                                }
                            }

                        }
                    }
                    foreach (string bareCode in bareCodes)
                    {
                        foreach (var shortCode in shortcodes)
                        {
                            if (shortCode.Contains("-" + bareCode))
                            {
                                problemCodes.Add(bareCode);
                            }
                        }
                    }
                    // Second pass: filters and dedupes by combined code as in the current section,
                    // but keeps only entries active at asOfDate for output.
                    foreach (var dxHistory  in beforeVisitDxList)
                    {
                        if (!skipInactive || dxHistory.ProblemStatusUid == Guid.Empty || dxHistory.ProblemStatus is
                                { ActiveStatus: true })
                        {
                            if (withinVisit && dxHistory.ActiveDate > asOfDate)
                            {
                                continue;
                            }
                            if (IsRestrictedPatientDXHistoryUid(dxHistory.PK))
                            {
                                continue;
                            }
                            var isPrivate = false;
                            if (rpnOptions == null || !rpnOptions.ShowPrivateVisits)
                            {
                                if (dxHistory?.Visit != null && dxHistory.Visit.VisitTypeUid == SystemGuid.VisitType_Private)
                                {
                                    isPrivate = true;
                                    continue;
                                }
                            }
                            var shortcode = CombineDXCodes(dxHistory);
                            if (!excludeCodes.Contains(shortcode) && !problemCodes.Contains(shortcode))
                            {
                                excludeCodes.Add(shortcode);
                                // A fresh list for each entry, because the list itself is stored
                                // in attributeLists instead of being written at once.
                                var activeAttributeList = new List<string>();
                                // Same slot layout as in the current section; the Status pair is
                                // built but left out of the table row below.
                                var changed = new string[8];
                                if (includeCodes)
                                {
                                    changed = new string[10];
                                }
                                activeAttributeList.Add("Diagnosis");
                                changed[0] = "Diagnosis";
                                if (isPrivate)
                                {
                                    activeAttributeList.Add(dxHistory.Name + " (Information from Private Visit).  ");
                                    changed[1] = dxHistory.Name + " (Information from Private Visit).  ";
                                }
                                else
                                {
                                    activeAttributeList.Add(dxHistory.Name);
                                    changed[1] = dxHistory.Name;
                                }
                                if (includeCodes)
                                {
                                    activeAttributeList.Add("Code");
                                    changed[2] = "Code";
                                    shortcode = CombineDXCodes(dxHistory);
                                    if (!string.IsNullOrEmpty(shortcode))
                                    {
                                        activeAttributeList.Add(shortcode);
                                        changed[3] = shortcode;
                                    }
                                    else
                                    {
                                        activeAttributeList.Add(" ");
                                        changed[3] = " ";
                                    }
                                }

                                var start = includeCodes ? 4 : 2;

                                activeAttributeList.Add("Status");
                                changed[start] = "Status";

                                var status = dxHistory.ProblemStatusUid != Guid.Empty && dxHistory.ProblemStatus != null ? dxHistory.ProblemStatus.Name : " ";

                                start = includeCodes ? 5 : 3;
                                activeAttributeList.Add(status);
                                changed[start] = status;

                                if (dxHistory.RecordDateTimeNull.HasValue)
                                {
                                    activeAttributeList.Add("RecordDateTime");
                                    activeAttributeList.Add(dxHistory.RecordDateTimeNull.Value.ToShortDateString());
                                }
                                if (includeCodes)
                                {
                                    changed[6] = "Timeframe";
                                    changed[7] = " ";
                                    changed[8] = "Notes";
                                }
                                else
                                {
                                    changed[4] = "Timeframe";
                                    changed[5] = " ";
                                    changed[6] = "Notes";
                                }
                                if ((dxHistory.Notes?.Length > 0) && (dxHistory.Notes.Replace("\r\n", "").Length > 0))
                                {
                                    activeAttributeList.Add("Notes");
                                    activeAttributeList.Add(dxHistory.Notes);
                                    if (includeCodes)
                                    {
                                        changed[9] = dxHistory.Notes;
                                    }
                                    else
                                    {
                                        changed[7] = dxHistory.Notes;
                                    }


                                }
                                else
                                {
                                    if (includeCodes)
                                    {
                                        changed[9] = " ";
                                    }
                                    else
                                    {
                                        changed[7] = " ";
                                    }
                                }
                                // Active at asOfDate, with both bounds inclusive: ActiveDate on or
                                // before it, and no InactiveDate or one on or after it. The
                                // current section uses strict comparisons here.
                                if (withinVisit && itemName.StartsWith("Active") && dxHistory.ActiveDate <= asOfDate && (!dxHistory.InactiveDate.HasValue || dxHistory.InactiveDate >= asOfDate))
                                {
                                    // Rows keep only Diagnosis, Code when present, Timeframe and
                                    // Notes. Without codes this copies slots 0, 1 and 4 to 7,
                                    // giving columns name, " ", notes.
                                    string[] activeRow = new string[6];
                                    if (includeCodes)
                                    {
                                        activeRow = new string[8];
                                    }
                                    if (includeCodes)
                                    {
                                        activeRow[0] = changed[0];
                                        activeRow[1] = changed[1];
                                        activeRow[2] = changed[2];
                                        activeRow[3] = changed[3];
                                        activeRow[4] = changed[6];
                                        activeRow[5] = changed[7];
                                        activeRow[6] = changed[8];
                                        activeRow[7] = changed[9];
                                    }
                                    else
                                    {
                                        activeRow[0] = changed[0];
                                        activeRow[1] = changed[1];
                                        activeRow[2] = changed[4];
                                        activeRow[3] = changed[5];
                                        activeRow[4] = changed[6];
                                        activeRow[5] = changed[7];
                                    }
                                    activeRowList.Add(activeRow);
                                    // Item attributes are kept only for entries that become rows,
                                    // so the List and the Table describe the same entries.
                                    attributeLists.Add(activeAttributeList);
                                }

                                if (!dxHistory.IsPatientProblem)
                                {
                                    status = string.IsNullOrWhiteSpace(status) ? "" : ", " + status;
                                    var itemString = dxHistory.CodeDescription;
                                    if (isPrivate)
                                    {
                                        itemString = dxHistory.CodeDescription + " (Information from Private Visit).  ";
                                    }

                                    // Names-only entries need the same Active-item and
                                    // active-at-asOfDate conditions as the rows, plus no duplicate
                                    // string.
                                    if (withinVisit && itemName.StartsWith("Active") && !namesOnlyList.Contains(itemString + status) && dxHistory.ActiveDate <= asOfDate && (!dxHistory.InactiveDate.HasValue || dxHistory.InactiveDate >= asOfDate))
                                    {
                                        namesOnlyList.Add(itemString + status);
                                    }
                                }
                            }
                        }
                    }

                    //  ---------------------------------
                    //  format
                    //  ---------------------------------
                    if (activeRowList.Count > 0)
                    {
                        // Nothing is written for this section unless at least one entry qualified
                        // as a row.
                        if (includeCodes)
                        {
                            writer.WriteStartElement(Prefix + itemName + "BeforeVisitWithCodes");
                        }
                        else
                        {
                            writer.WriteStartElement(Prefix + itemName + "BeforeVisit");
                        }
                        FormatDateTimeAttributeString("ChangeDate", lastChangeDate);

                        writer.WriteStartElement("List");
                        // Items are written only now, after every entry has been filtered, which
                        // is why they were gathered in attributeLists.
                        foreach (var atts in attributeLists)
                        {
                            FormatDxAttributesAsElement("Item", atts);
                        }
                        writer.WriteEndElement();
                        // includeActive false leaves out the Status header to match rows that
                        // carry no status pair: Diagnosis, optional Code, Timeframe, Notes.
                        FormatActiveDxTableHeaders(false, includeCodes);
                        foreach (var subList in activeRowList)
                        {
                            writer.WriteStartElement(FieldNames.Row.ToString());
                            var toggle = false;
                            var skip = false;
                            // Same pair-walking as in the current section: labels are passed over,
                            // each value becomes a Column, and blanks become " ".
                            foreach (var item in subList)
                            {
                                if (skip)
                                {
                                    skip = false;
                                    toggle = false;
                                    continue;
                                }
                                if (item != null && item.Equals("RecordDateTime"))
                                {
                                    skip = true;
                                    toggle = false;
                                    continue;
                                }
                                if (toggle)
                                {
                                    if (item != null && item.Length > 0)
                                    {
                                        FormatElementNoPrefix(FieldNames.Column.ToString(), item);
                                    }
                                    else
                                    {
                                        FormatElementNoPrefix(FieldNames.Column.ToString(), " ");
                                    }
                                    toggle = false;
                                }
                                else
                                {
                                    toggle = true;
                                }
                            }
                            writer.WriteEndElement();
                        }
                        // Closes the Table opened by FormatActiveDxTableHeaders.
                        writer.WriteEndElement();


                        // Closes the BeforeVisit element; the names-only section below is written
                        // as its sibling.
                        writer.WriteEndElement();
                    }
                }
            }
            // Uses the "BeforeVisit" suffix so the names-only element name differs from the one
            // written by the current section.
            if (!includeCodes && (namesOnlyList.Count > 0))
            {
                FormatDxNamesOnly(itemName, "BeforeVisit", namesOnlyList);
            }
        }

        /// <summary>
        /// Opens a Table element and writes its Header elements, leaving the Table open so the
        /// caller can add rows and close it. Headers come in order Diagnosis, Code if includeCodes,
        /// Status if includeActive, Timeframe, Notes, and that order must match the columns the
        /// callers produce from their row arrays.
        /// </summary>
        private void FormatActiveDxTableHeaders(bool includeActive, bool includeCodes)
        {
            writer.WriteStartElement("Table");
            var tableAttributes = new List<string>();


            // Each header gets attributes from a flat list read as pairs: the field-name key with
            // the label, then Width with "15".
            tableAttributes.Add(_fieldName);
            tableAttributes.Add("Diagnosis");
            tableAttributes.Add("Width");
            tableAttributes.Add("15");
            FormatElementNoPrefix(FieldNames.Header.ToString(), "", tableAttributes);
            tableAttributes.Clear();

            // Code sits between Diagnosis and Status, matching the position of the Code pair in
            // the row arrays.
            if (includeCodes)
            {
                tableAttributes.Add(_fieldName);
                tableAttributes.Add("Code");
                tableAttributes.Add("Width");
                tableAttributes.Add("15");
                FormatElementNoPrefix(FieldNames.Header.ToString(), "", tableAttributes);
                tableAttributes.Clear();
            }

            if (includeActive)
            {
                tableAttributes.Add(_fieldName);
                tableAttributes.Add("Status");
                tableAttributes.Add("Width");
                tableAttributes.Add("15");

                FormatElementNoPrefix(FieldNames.Header.ToString(), "", tableAttributes);
                tableAttributes.Clear();
            }

            tableAttributes.Add(_fieldName);
            tableAttributes.Add("Timeframe");
            tableAttributes.Add("Width");
            tableAttributes.Add("15");
            FormatElementNoPrefix(FieldNames.Header.ToString(), "", tableAttributes);
            tableAttributes.Clear();

            tableAttributes.Add(_fieldName);
            tableAttributes.Add("Notes");
            tableAttributes.Add("Width");
            tableAttributes.Add("15");
            FormatElementNoPrefix(FieldNames.Header.ToString(), "", tableAttributes);
            tableAttributes.Clear();

        }

        /// <summary>
        /// Writes a names-only block for the given display strings: a List of Item elements, then a
        /// Table with a single Diagnosis column and one Row per string. It opens and closes its own
        /// outer element named Prefix+itemName+"NamesOnly"+suffix.
        /// </summary>
        private void FormatDxNamesOnly(string itemName, string suffix, List<string> items)
        {
            writer.WriteStartElement(Prefix + itemName + "NamesOnly" + suffix);
            // The List is closed before the Table starts, so both are children of the NamesOnly
            // element.
            writer.WriteStartElement("List");
            foreach (var item in items)
            {
                FormatElementNoPrefix("Item", item);
            }
            writer.WriteEndElement();

            writer.WriteStartElement("Table");
            var tableAttributes = new List<string>();
            tableAttributes.Add(_fieldName);
            tableAttributes.Add("Diagnosis");
            tableAttributes.Add("Width");
            tableAttributes.Add("15");
            FormatElementNoPrefix(FieldNames.Header.ToString(), "", tableAttributes);
            tableAttributes.Clear();
            // One row per display string, in the order the callers added them.
            foreach (var item in items)
            {
                writer.WriteStartElement(FieldNames.Row.ToString());
                // Null or empty strings are written as " " so each row still has its single
                // Column.
                if (item != null && item.Length > 0)
                {
                    FormatElementNoPrefix(FieldNames.Column.ToString(), item);
                }
                else
                {
                    FormatElementNoPrefix(FieldNames.Column.ToString(), " ");
                }
                writer.WriteEndElement();
            }
            // Closes the Table.
            writer.WriteEndElement();
            // Closes the NamesOnly element opened at the start of this method.
            writer.WriteEndElement();

        }


    }
}
