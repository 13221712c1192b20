/*
 * Builds the chief complaint and history-of-present-illness section of a visit document as part of
 * the partial VisitContentSource class. GetCCInfo first passes the visit's CC, HPI and physician
 * comments to the shared comment-queue helpers. It then walks the visit's chief complaints in
 * display order and groups each one's HPI findings by category. It fills two text builders, one of
 * prose sentences and one of a bulleted list, plus an XElement tree, and writes them inside one
 * CCHPI element through the shared writer. FormatCCSentenceStart supplies rotating sentence
 * openings that depend on ccCount being reset before each pass, and StripHpiCategoryLanguage trims
 * known prefixes from category phrasing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Neo;
using Neo.Framework;
using Neo.Core;
using System.Xml.Linq;
using log4net;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DataFormatters
{
    public partial class VisitContentSource : ContentSourceBase
    {
        /// <summary>
        /// Generates a concise string listing of the Chief Complaints
        /// </summary>

        private void GetCCInfo()
        {
            // When NeedsCCHPI(null) returns false, the method returns before any output is written
            // and before the shared fields useEncoding and ccCount are changed.
            if (!NeedsCCHPI(null))
            {
                return;
            }

            var sbContent = new System.Text.StringBuilder("");          // With sentence structure
            var sbHpis = new System.Text.StringBuilder();               // With symptoms & condition parts bulleted, with sentence structure

            // comments is reused for each of the four Find calls below. The last assignment,
            // sorted descending, is the one the chief complaint check reads later.
            IEntityObjectList<VisitComment> comments = null;
            System.Xml.Linq.XElement ccContent = null;

            // First the comments
            if (visit.VisitCommentVisit != null)
            {
                // Each kept comment adds five consecutive entries in a fixed order: text,
                // VisitCommentUid as a string, LastModifiedByUid, LastModifiedDate and a flag. The
                // same queue is cleared and refilled for the HPI and physician passes.
                System.Collections.Queue queuedComments = new System.Collections.Queue();
                comments = visit.VisitCommentVisit.Find("CCComment != {0}");
                if (comments != null && comments.Count > 0)
                {
                    // Sorting ascending by DisplayOrder makes comments[0] the lowest order. The
                    // previous-text check below drops a comment only when its text matches the one
                    // kept just before it, so a repeat separated by a different text is queued
                    // again.
                    comments.Sort("DisplayOrder");
                    string previousCCComment = "";
                    foreach (VisitComment comment in comments)
                    {
                        // Remove any matching information in the CCComment field (obsolete since Sep 1, 2005)
                        if (IsNotEmptyString(comment.CCComment) && !SameText(previousCCComment, comment.CCComment))
                        {
                            previousCCComment = comment.CCComment;
                            queuedComments.Enqueue(comment.CCComment);
                            queuedComments.Enqueue(comment.VisitCommentUid.ToString());
                            queuedComments.Enqueue(comment.LastModifiedByUid);
                            queuedComments.Enqueue(comment.LastModifiedDate);
                            // The flag is true when this comment's DisplayOrder equals a base
                            // taken from the first sorted comment: 0 if that comment's order is 0,
                            // otherwise 1. For orders 0,1,2 only the first gets true; for 1,2 the
                            // first gets true; for 3,4 neither does.
                            queuedComments.Enqueue(comment.DisplayOrder == (comments[0].DisplayOrder == 0 ? 0 : 1));
                        }
                    }
                        // The Queue(ICollection) constructor copies the entries, so the addendum
                        // call receives the full set of five-part entries whatever
                        // ProcessCommentQueue does to queuedComments.
                        System.Collections.Queue queuedCommentsAddendumNotes = new System.Collections.Queue(queuedComments);
                    // useEncoding is a shared field that is switched on only around these two
                    // calls and switched back off right after, so the rest of this method runs
                    // with it false.
                    useEncoding = true;
                    ProcessCommentQueue(FieldNames.CCComment.ToString(), queuedComments);
                    // Addendum notes for the CC comments are emitted only for completed visits.
                    if (visit.IsCompleted)
                    {
                        ProcessCommentAddendumQueue(FieldNames.CCCommentAddendumNotes.ToString(), queuedCommentsAddendumNotes);
                    }
                    useEncoding = false;
                }

                // Clearing removes any entries left from the CC pass before the HPI comments are
                // queued.
                queuedComments.Clear();
                // Uses the same five-entry queuing as the CC pass, but over HpiComment. The
                // results are written under HPIComment and, for completed visits, under
                // HPICommentAddendumNotes.
                comments = visit.VisitCommentVisit.Find("HpiComment != {0}");
                if (comments != null && comments.Count > 0)
                {
                    comments.Sort("DisplayOrder");
                    string previousHPIComment = "";
                    foreach (VisitComment comment in comments)
                    {
                        if (IsNotEmptyString(comment.HpiComment) && !SameText(previousHPIComment, comment.HpiComment))
                        {
                            previousHPIComment = comment.HpiComment;
                            queuedComments.Enqueue(comment.HpiComment);
                            queuedComments.Enqueue(comment.VisitCommentUid.ToString());
                            queuedComments.Enqueue(comment.LastModifiedByUid);
                            queuedComments.Enqueue(comment.LastModifiedDate);
                            queuedComments.Enqueue(comment.DisplayOrder == (comments[0].DisplayOrder == 0 ? 0 : 1));
                        }
                    }
                    System.Collections.Queue queuedCommentsAddendumNotes = new System.Collections.Queue(queuedComments);
                    useEncoding = true;
                    ProcessCommentQueue(FieldNames.HPIComment.ToString(), queuedComments);
                    if (visit.IsCompleted)
                    {
                        ProcessCommentAddendumQueue(FieldNames.HPICommentAddendumNotes.ToString(), queuedCommentsAddendumNotes);
                    }
                    useEncoding = false;
                }

                queuedComments.Clear();
                // Physician comments follow the same scheme and are written under the
                // InternalNotes and InternalNotesAddendumNotes field names.
                comments = visit.VisitCommentVisit.Find("PhysicianComment != {0}");
                if (comments != null && comments.Count > 0)
                {
                    comments.Sort("DisplayOrder");
                    string previousInternalComment = "";
                    foreach (VisitComment comment in comments)
                    {
                        if (IsNotEmptyString(comment.PhysicianComment) && !SameText(previousInternalComment, comment.PhysicianComment))
                        {
                            previousInternalComment = comment.PhysicianComment;
                            queuedComments.Enqueue(comment.PhysicianComment);
                            queuedComments.Enqueue(comment.VisitCommentUid.ToString());
                            queuedComments.Enqueue(comment.LastModifiedByUid);
                            queuedComments.Enqueue(comment.LastModifiedDate);
                            queuedComments.Enqueue(comment.DisplayOrder == (comments[0].DisplayOrder == 0 ? 0 : 1));
                        }
                    }
                    System.Collections.Queue queuedCommentsAddendumNotes = new System.Collections.Queue(queuedComments);
                    useEncoding = true;
                    ProcessCommentQueue(FieldNames.InternalNotes.ToString(), queuedComments);
                    if (visit.IsCompleted)
                    {
                        ProcessCommentAddendumQueue(FieldNames.InternalNotesAddendumNotes.ToString(), queuedCommentsAddendumNotes);
                    }
                    useEncoding = false;
                }
            }

            // This lookup runs outside the VisitCommentVisit null check above, so it leaves
            // comments null when VisitCommentVisit is absent.
            comments = visit.VisitCommentVisit?.Find("CCComment != {0}");
            // The descending sort puts the highest DisplayOrder first. The check below reads
            // comments[0].CCComment to see whether any CC comment text exists even when there are
            // no CC rows.
            if (comments != null)
            {
                comments.Sort("DisplayOrder", SortDirection.Descending);
            }

            // The section is built when there is at least one VisitCC row, or when the top CC
            // comment has non-empty text. In the second case ccContent is created but gets no
            // Symptom elements and both builders stay empty, so nothing is written at the end.
            if (visit.VisitCCVisit != null)
            {
                // only if we have ccs
                if (visit.VisitCCVisit.Count != 0 || (visit.VisitCommentVisit != null && comments != null && comments.Count > 0 && comments[0].CCComment.Length != 0))
                {
                    // Build an xml version of the content
                    ccCount = 0;
                    // ccCount is reset just above so that FormatCCSentenceStart begins at case 1
                    // for the first CC. The root element reuses the FormattedList name and is
                    // marked with Format="xml".
                    ccContent = new System.Xml.Linq.XElement(FieldNames.FormattedList.ToString());
                    ccContent.SetAttributeValue("Format", "xml");
                    if (visit.VisitCCVisit.Count > 0)
                    {
                        Guid systemUid = Guid.Empty;
                        // firstSystem stays true until a non-deleted CC has been processed. Only
                        // that CC writes CCPhrase, CCPhraseNotes and CCHPIClause; every later
                        // named CC goes into symptomsWithNoHpi instead.
                        bool firstSystem = true;
                        ArrayList symptomsWithNoHpi = new ArrayList();
                        // Both addendum builders accumulate across all CCs and are written once,
                        // after the loop, together with the stored addendum history.
                        var sbAddendumNotes = new System.Text.StringBuilder();
                        var sbHpiAddendumNotes = new System.Text.StringBuilder();
                        // systemContent holds the most recent Symptom element, and the HPI
                        // category elements built below are attached to it.
                        XElement systemContent = null;
                        foreach (VisitCC visitCC in visit.VisitCCVisit.GetSortedList("DisplayOrder", SortDirection.Ascending))
                        {
                            // ccString is the symptom name passed through FormatWithDelete with
                            // the CC's deletion flag. When it is empty, the CC adds no sentence,
                            // Symptom element or list line, but its HPIs are still processed if it
                            // is not deleted.
                            string ccString = FormatWithDelete(visitCC.CCSymptomName, visitCC.IsDelete);
                            // symptomPhrases is per CC; each entry later becomes one capitalized
                            // sentence in sbContent.
                            var symptomPhrases = new ArrayList();             // Cumulative array of a symptom phrase eg. severe headache of two months duration
                            if (IsNotEmptyString(ccString))
                            {
                                if (IsNotEmptyString(visitCC.Notes))
                                {
                                    // Notes are appended after two spaces for the Symptom element
                                    // and the list line. The prose sentence on the next line uses
                                    // the bare symptom name.
                                    ccString += ($"  {visitCC.Notes}");
                                }
                                // Each named CC opens its own sentence. With a null Preposition,
                                // the first becomes newlineInXml, then the capitalized pronoun,
                                // then " presented with ", the name and ".  ".
                                sbContent.Append(FormatCCSentenceStart(visitCC.Preposition) + visitCC.CCSymptomName + ".  ");
                                if (firstSystem)
                                {
                                    FormatElement(
                                        FieldNames.CCPhrase.ToString(),
                                        visitCC.CCSymptomName
                                        );
                                    if (IsNotEmptyString(visitCC.Notes))
                                    {
                                        FormatElement(
                                            FieldNames.CCPhraseNotes.ToString(),
                                            visitCC.Notes
                                            );
                                    }
                                }
                                else
                                {
                                    // CC with no HPI
                                    if (IsNotEmptyString(visitCC.Notes))
                                    {
                                        // For later CCs, the notes are formatted by
                                        // FormatNotesString and wrapped by Parenthesize, so the
                                        // entry is the symptom name followed by its parenthesized
                                        // notes.
                                        symptomsWithNoHpi.Add(
                                            visitCC.CCSymptomName +
                                            Parenthesize(
                                                FormatNotesString(
                                                    visitCC.Notes,
                                                    visitCC.AddendumNotes,
                                                    visitCC.IsAddendum,
                                                    visitCC.LastModifiedByUid,
                                                    visitCC.LastModifiedDate
                                                    ),
                                                true));
                                    }
                                    else
                                    {
                                        symptomsWithNoHpi.Add(visitCC.CCSymptomName);
                                    }
                                }

                                // The formatted notes become the first symptom phrase, so they
                                // appear as a sentence before any HPI category sentences for this
                                // CC.
                                string cleanNotes = FormatNotesString(
                                                        visitCC.Notes,
                                                        visitCC.AddendumNotes,
                                                        visitCC.IsAddendum,
                                                        visitCC.LastModifiedByUid,
                                                        visitCC.LastModifiedDate
                                                        );
                                if (cleanNotes.Length > 0)
                                {
                                    symptomPhrases.Add(cleanNotes);
                                }
                                if (IsNotEmptyString(visitCC.AddendumNotes))
                                {
                                    sbAddendumNotes.Append(FormatAddendumNotes(FormatAddendaEntry(visitCC.CCSymptomName, visitCC.AddendumNotes)));
                                }
                                systemContent = new System.Xml.Linq.XElement("Symptom");
                                // The Symptom element's text is ccString including notes; its
                                // HpiCategory children are added while this CC's HPIs are
                                // processed.
                                systemContent.Value = ccString;
                                ccContent.Add(systemContent);
                            }
                            if (!visitCC.IsDelete)              // omit HPI on a deleted CC
                            {
                                // HPIs are matched on both the symptom and the system of this CC
                                // and ordered by VisitHpi.DisplaySort. The grouping below depends
                                // on this order, because only consecutive HPIs with the same
                                // category are merged.
                                var hpis =
                                    this.visit.VisitHpiVisit.Find("CCSymptomUid = {0} and CCSystemUid = {1}", visitCC.CCSymptomUid, visitCC.CCSystemUid);
                                hpis.Sort(VisitHpi.DisplaySort, SortDirection.Ascending);

                                // categoryUid starts as Guid.Empty, so the first HPI takes the
                                // new-category branch unless its own HpiCategoryUid is empty.
                                var categoryUid = Guid.Empty;
                                string categoryNaturalLanguage = "";
                                // startNewEntry becomes false when a category's lead HPI is
                                // IsDelete. The next non-deleted HPI in that category then carries
                                // the category phrase instead.
                                bool startNewEntry = true;
                                // combinedFindings collects phrase-plus-value strings for the
                                // prose, while hpiPhrases collects bare values for the XML and the
                                // bullets. Both are flushed together when the category changes.
                                var combinedFindings = new ArrayList();
                                var hpiPhrases = new ArrayList();                 // Accumulator for hpi findings, if we bulletize, it is by category.
                                var sbGroupEntry = new System.Text.StringBuilder("");
                                var sbHpiGroupAddendum = new System.Text.StringBuilder("");
                                var bulletization = new List<string>();               // Collects phrases for separate ccWithHPIContent bullets
                                RelCCSymptomHpiCategoryFactory relCCSymptomHpiCategoryFactory = new RelCCSymptomHpiCategoryFactory(this.visit.Context);
                                foreach (VisitHpi hpi in hpis)
                                {
                                    // HPIs with IsDeleted are skipped entirely, whereas IsDelete
                                    // ones are kept and passed through FormatWithDelete.
                                    if (hpi.IsDeleted)
                                        continue;

                                    string hpiValue;
                                    // For positive/negative categories the value is built as an
                                    // optional bold tag, a prefix, the trimmed name and the
                                    // closing tag. The prefix is NegativePrefix when Denies is
                                    // true and PositivePrefix otherwise. For example, Denies true,
                                    // BoldFinding Negative, NegativePrefix "no" and name "fever"
                                    // give "<bold>no fever</bold>".
                                    if (hpi.HpiCategory.PositiveNegative)
                                    {
                                        var finding = new System.Text.StringBuilder();
                                        if ((hpi.Denies && hpi.HpiCategory.BoldFinding == ListHpiCategory.BoldFindings.Negative) ||
                                            (!hpi.Denies && hpi.HpiCategory.BoldFinding == ListHpiCategory.BoldFindings.Positive))
                                        {
                                            finding.Append("<bold>");
                                        }
                                        if (hpi.Denies && !String.IsNullOrEmpty(hpi.HpiCategory.NegativePrefix))
                                        {
                                            finding.AppendFormat("{0} ", hpi.HpiCategory.NegativePrefix);
                                        }
                                        if (!hpi.Denies && !String.IsNullOrEmpty(hpi.HpiCategory.PositivePrefix))
                                        {
                                            finding.AppendFormat("{0} ", hpi.HpiCategory.PositivePrefix);
                                        }
                                        if (!String.IsNullOrEmpty(hpi.HpiName))
                                        {
                                            finding.Append(hpi.HpiName?.Trim() ?? String.Empty);
                                        }
                                        // The closing tag uses the same test as the opening one,
                                        // so the bold markers always come in pairs.
                                        if ((hpi.Denies && hpi.HpiCategory.BoldFinding == ListHpiCategory.BoldFindings.Negative) ||
                                            (!hpi.Denies && hpi.HpiCategory.BoldFinding == ListHpiCategory.BoldFindings.Positive))
                                        {
                                            finding.Append("</bold>");
                                        }
                                        hpiValue = finding.ToString();
                                    }
                                    else
                                    {
                                        hpiValue = hpi.HpiName?.Trim() ?? String.Empty;
                                    }

                                    // The category's generic NaturalLanguage is the default
                                    // phrase. A symptom-specific relation row overrides it when
                                    // one is found with non-empty text.
                                    string hpiPhrase = hpi.HpiCategory.NaturalLanguage;
                                    RelCCSymptomHpiCategory relCCSymptomHpiCategory;
                                    // When the HPI has no system, or its system is
                                    // SystemGuid.KDB_MFU, the relation is looked up by category
                                    // and symptom alone; otherwise the system must match too.
                                    if (hpi.CCSystemUid == Guid.Empty || hpi.CCSystemUid == SystemGuid.KDB_MFU)
                                    {
                                        relCCSymptomHpiCategory =
                                            relCCSymptomHpiCategoryFactory.FindFirst(
                                                "HpiCategoryUid={0} AND RelCCSystemSymptom.CCSymptomUid={1}",
                                                hpi.HpiCategoryUid,
                                                hpi.CCSymptomUid);
                                    }
                                    else
                                    {
                                        relCCSymptomHpiCategory =
                                            relCCSymptomHpiCategoryFactory.FindFirst(
                                                "HpiCategoryUid={0} AND RelCCSystemSymptom.CCSymptomUid={1} AND RelCCSystemSymptom.CCSystemUid={2}",
                                                hpi.HpiCategoryUid,
                                                hpi.CCSymptomUid,
                                                hpi.CCSystemUid);
                                    }
                                    // If this combination was found, use that natural language, 
                                    // if not use the generic condition since not one exists for this symptom > system combination
                                    if (relCCSymptomHpiCategory != null && !string.IsNullOrEmpty(relCCSymptomHpiCategory.NaturalLanguage))
                                    {
                                        hpiPhrase = relCCSymptomHpiCategory.NaturalLanguage;
                                    }

                                    string categoryKey = StripHpiCategoryLanguage(hpi.HpiCategory.NaturalLanguage);

                                    // If the category is the same as the previous HPI's, the entry
                                    // joins the open group instead of starting a new HpiCategory
                                    // element.
                                    if (categoryUid.Equals(hpi.HpiCategoryUid))
                                    {
                                        // If this category is the same as the last category, 
                                        // add this hpi to the category list of hpis
                                        if (!startNewEntry && !hpi.IsDelete)
                                        {
                                            // Trace: a deleted lead HPI leaves startNewEntry
                                            // false, so a following non-deleted HPI "b" becomes
                                            // the phrase plus " b" and sets startNewEntry true.
                                            // Later HPIs in that category add only their value.
                                            sbGroupEntry.Append(hpiPhrase + " " + hpiValue);
                                            startNewEntry = true;
                                        }
                                        else
                                        {
                                            sbGroupEntry.Append(hpiValue);
                                        }
                                        FormatWithDelete(sbGroupEntry, hpi.IsDelete);

                                        string hpiAddendumNotes = "";

                                        if (!hpi.IsDelete)
                                        {
                                            hpiAddendumNotes = FormatNotesString(
                                                    hpi.Notes,
                                                    hpi.AddendumNotes,
                                                    hpi.IsAddendum,
                                                    hpi.LastModifiedByUid,
                                                    hpi.LastModifiedDate
                                                    );
                                        }

                                        // Notes formatted by FormatNotesString follow the finding
                                        // after one space in both lists. Deleted HPIs get no
                                        // notes.
                                        if (sbGroupEntry.ToString().Trim().Length > 0)
                                        {
                                            if (hpiAddendumNotes.Length > 0)
                                            {
                                                combinedFindings.Add(sbGroupEntry.ToString().Trim() + " " + hpiAddendumNotes);
                                                hpiPhrases.Add(FormatWithDelete(hpiValue + " " + hpiAddendumNotes, hpi.IsDelete));
                                            }
                                            else
                                            {
                                                combinedFindings.Add(sbGroupEntry.ToString().Trim());
                                                hpiPhrases.Add(FormatWithDelete(hpiValue, hpi.IsDelete));
                                            }
                                        }
                                        sbGroupEntry.Length = 0;       //Always Clear.
                                    }
                                    else
                                    {
                                        // else, if it is a new hpi,  write the last category as an xml element,
                                        // and reset the last category info.
                                        if (combinedFindings.Count > 0)
                                        {
                                            // This flushes the previous category. Its label and
                                            // joined values become an HpiCategory element with an
                                            // Hpis child on the current Symptom, its combined
                                            // findings become one symptom phrase, and label plus
                                            // values become one bullet. For example, values "a"
                                            // and "b" under label "X" give "X" followed by
                                            // CommaSeparatedList of both values joined with " and
                                            // ".
                                            XElement hpiCategoryContent = new System.Xml.Linq.XElement("HpiCategory");
                                            hpiCategoryContent.Value = categoryNaturalLanguage;
                                            systemContent.Add(hpiCategoryContent);
                                            XElement categoryFindingsContent = new System.Xml.Linq.XElement("Hpis");
                                            categoryFindingsContent.Value = CommaSeparatedList(hpiPhrases, " and ");
                                            hpiCategoryContent.Add(categoryFindingsContent);

                                            symptomPhrases.Add(CommaSeparatedList(combinedFindings, " and "));
                                            bulletization.Add(categoryNaturalLanguage + CommaSeparatedList(hpiPhrases, " and "));

                                            // Both lists are emptied only after the flush, so the
                                            // new category starts with no findings.
                                            hpiPhrases.Clear();
                                            combinedFindings.Clear();
                                        }

                                        // The first HPI of a new category always carries the
                                        // category phrase before its value.
                                        sbGroupEntry.Append(hpiPhrase + " " + hpiValue);
                                        FormatWithDelete(sbGroupEntry, hpi.IsDelete);

                                        string hpiAddendumNotes = "";

                                        if (!hpi.IsDelete)
                                        {
                                            hpiAddendumNotes = FormatNotesString(
                                                hpi.Notes,
                                                hpi.AddendumNotes,
                                                hpi.IsAddendum,
                                                hpi.LastModifiedByUid,
                                                hpi.LastModifiedDate
                                                );

                                        }

                                        if (sbGroupEntry.ToString().Trim().Length > 0)
                                        {
                                            if (hpiAddendumNotes.Length > 0)
                                            {
                                                combinedFindings.Add(sbGroupEntry.ToString().Trim() + " " + hpiAddendumNotes);
                                                hpiPhrases.Add(FormatWithDelete(hpiValue + " " + hpiAddendumNotes, hpi.IsDelete));
                                            }
                                            else
                                            {
                                                combinedFindings.Add(sbGroupEntry.ToString().Trim());
                                                hpiPhrases.Add(FormatWithDelete(hpiValue, hpi.IsDelete));
                                            }
                                        }
                                        sbGroupEntry.Length = 0;       //Always Clear.


                                        // categoryNaturalLanguage comes from HpiCategoryName, not
                                        // from the phrase used in the findings. A leading "*" is
                                        // dropped, so "*Onset" becomes "Onset", and a null name
                                        // keeps the previous category's label.
                                        categoryUid = hpi.HpiCategoryUid;
                                        if (hpi.HpiCategoryName != null)
                                        {
                                            string hpiCategoryName = hpi.HpiCategoryName.Trim();
                                            if (hpiCategoryName.StartsWith("*"))
                                            {
                                                categoryNaturalLanguage = hpiCategoryName.Substring(1);
                                            }
                                            else
                                            {
                                                categoryNaturalLanguage = hpiCategoryName;
                                            }
                                        }
                                        startNewEntry = !hpi.IsDelete;
                                    }
                                    //record addendum note for history
                                    if (hpi.AddendumNotes != null)
                                    {
                                        // Every HPI with non-null AddendumNotes adds a history
                                        // entry labelled by symptom name and finding value. These
                                        // entries are collected per CC and appended to the running
                                        // list below.
                                        sbHpiGroupAddendum.Append(FormatAddendumNotes(FormatAddendaEntry(hpi.CCSymptomName + " " + hpiValue, hpi.AddendumNotes)));
                                    }
                                }
                                // Add this CC/HPI addendum notes to the running list
                                if (sbHpiGroupAddendum.Length > 0)
                                {
                                    sbHpiAddendumNotes.Append(sbHpiGroupAddendum.ToString());
                                }

                                // Write out the last category
                                if (combinedFindings.Count > 0)
                                {
                                    // After the loop, the last open category has not been flushed
                                    // yet, so it is written here in the same way as on a category
                                    // change.
                                    symptomPhrases.Add(CommaSeparatedList(combinedFindings, " and "));
                                    bulletization.Add(categoryNaturalLanguage + CommaSeparatedList(hpiPhrases, " and "));
                                    XElement hpiCategoryContent = new System.Xml.Linq.XElement("HpiCategory");
                                    hpiCategoryContent.Value = categoryNaturalLanguage;
                                    systemContent.Add(hpiCategoryContent);
                                    XElement categoryFindingsContent = new System.Xml.Linq.XElement("Hpis");
                                    categoryFindingsContent.Value = CommaSeparatedList(hpiPhrases, " and ");
                                    hpiCategoryContent.Add(categoryFindingsContent);
                                }

                                if (symptomPhrases.Count > 0)
                                {
                                    foreach (string phrase in symptomPhrases)
                                    {
                                        // Each phrase is capitalized and ended with ".  " unless
                                        // it already ends with a period after trimming.
                                        if (phrase.Trim().EndsWith("."))
                                        {
                                            sbContent.Append(Capitalize(phrase));
                                        }
                                        else
                                        {
                                            sbContent.Append(Capitalize(phrase) + ".  ");
                                        }
                                    }
                                    if (firstSystem)
                                    {
                                        // The clause for the first CC joins all its phrases, each
                                        // passed through Uncapitalize, with " and " into a single
                                        // CCHPIClause value.
                                        var unCapitalized = new ArrayList();
                                        foreach (string phrase in symptomPhrases)
                                        {
                                            unCapitalized.Add(Uncapitalize(phrase));
                                        }

                                        FormatElement(
                                            FieldNames.CCHPIClause.ToString(),
                                            CommaSeparatedList(unCapitalized, " and ")
                                            );
                                    }
                                }
                                // firstSystem is cleared only here, inside the non-deleted branch,
                                // so a deleted first CC leaves it true for the next CC.
                                firstSystem = false;

                                // Every non-deleted CC ends its prose with newlineInXml, even when
                                // it had no name or phrases.
                                sbContent.Append(newlineInXml);
                                if (IsNotEmptyString(ccString))
                                {
                                    // The list section gets one line per named CC, followed by one
                                    // line per category bullet, each bullet preceded by
                                    // tableSeparator.
                                    sbHpis.Append(ccString);
                                    sbHpis.Append(newlineInXml);
                                    if (bulletization.Count > 0)
                                    {
                                        foreach (string bullet in bulletization)
                                        {
                                            sbHpis.Append(tableSeparator);
                                            sbHpis.Append(bullet);
                                            sbHpis.Append(newlineInXml);
                                        }
                                    }
                                }
                            }
                        }
                        // symptomsWithNoHpi holds every named CC after the first, whether or not
                        // it has HPIs, and is written as one OtherCC element joined with " and ".
                        if (symptomsWithNoHpi.Count > 0)
                        {
                            FormatElement(
                                FieldNames.OtherCC.ToString(),
                                CommaSeparatedList(symptomsWithNoHpi, " and ")
                                );
                        }
                        // Get CC Addendum History
                        string sAddendumNotes = FormatAddendumHistory(visit.VisitCCVisit.RelatedEntityObjects);
                        // The stored addendum history of the CC rows is added after the per-CC
                        // addendum entries gathered in the loop.
                        if (IsNotEmptyString(sAddendumNotes))
                        {
                            sbAddendumNotes.Append(sAddendumNotes);
                        }
                        if (sbAddendumNotes.Length > 0)
                        {
                            FormatElement(
                                FieldNames.CCAddendumNotes.ToString(),
                                sbAddendumNotes.ToString()
                            );
                        }
                        // Get HPI Addendum history
                        sAddendumNotes = FormatAddendumHistory(visit.VisitHpiVisit.RelatedEntityObjects);
                        // The stored HPI addendum history is added in the same way, after the
                        // entries collected per CC group.
                        if (IsNotEmptyString(sAddendumNotes))
                        {
                            sbHpiAddendumNotes.Append(sAddendumNotes);
                        }
                        if (sbHpiAddendumNotes.Length > 0)
                        {
                            FormatElement(
                                FieldNames.HPIAddendumNotes.ToString(),
                                sbHpiAddendumNotes.ToString()
                            );
                        }
                    }
                }
            }

            // Nothing is written, not even the CCHPI wrapper, unless one of the two text builders
            // has content. The XML tree alone never triggers output.
            if (sbContent.Length > 0 || sbHpis.Length > 0)
            {
                // Inside the wrapper, the prose comes first, then the bulleted list, then the
                // XElement tree as raw markup; the tree also carries the FormattedList name but
                // with Format="xml".
                writer.WriteStartElement(Prefix + FieldNames.CCHPI.ToString());
                if (sbContent.Length > 0)
                {
                    FormatElement(
                        FieldNames.FormattedText.ToString(),
                        sbContent.ToString(),
                        false,
                        false
                        );
                }
                if (sbHpis.Length > 0)
                {
                    FormatElement(
                        FieldNames.FormattedList.ToString(),
                        sbHpis.ToString(),
                        false,
                        false
                        );
                }
                if (ccContent != null && ccContent.HasElements)
                {
                    // WriteRaw inserts the serialized tree as it is, so its text values rely on
                    // the escaping XElement applied in ToString.
                    writer.WriteRaw(ccContent.ToString());
                }
                writer.WriteEndElement();
            }
        }


        /// <summary>
        /// Returns the input with the first matching prefix from stripTests removed, checked in
        /// array order, and removes only one prefix. If stripTests holds "A ", then "A B" becomes
        /// "B"; null or empty input returns "".
        /// </summary>
        private string StripHpiCategoryLanguage(string input)
        {
            if (input == null || input.Length == 0)
            {
                return ("");
            }

            string strippedString = input;
            // The break stops at the first match, so when two prefixes overlap, the one earlier in
            // stripTests wins even if a longer one would also match.
            for (int stringPart = 0; stringPart < stripTests.Length; stringPart++)
            {
                if (input.StartsWith(stripTests[stringPart]))
                {
                    int startIndex = stripTests[stringPart].Length;
                    int length = input.Length - startIndex;
                    strippedString = input.Substring(startIndex, length);
                    break;
                }
            }
            return strippedString;
        }

        /// <summary>
        /// Produces the opening of each CC sentence, rotating through five wordings through the
        /// shared ccCount field, which GetCCInfo resets to 0 before each pass.
        /// </summary>
        private string FormatCCSentenceStart(string inPreposition)
        {
            // ccCount runs from 1 to 5 and wraps. The first five CCs get cases 1 to 5, the sixth
            // gets case 1 again, the seventh case 2, and so on.
            if (ccCount < 5)
            {
                ccCount++;
            }
            else
            {
                ccCount = 1;
            }
            // A null preposition falls back to "with". An empty string is used as it is, which
            // leaves two spaces after "presented".
            string prep = "with";
            if (inPreposition != null)
            {
                prep = inPreposition;
            }
            switch (ccCount)
            {
                // Cases 2 and 3 start with a literal "<newline/>" tag, while the others start with
                // newlineInXml. Cases 1, 4 and 5 capitalize subjectPronoun, case 2 uses it
                // unchanged mid-sentence, and case 3 says "The patient" instead.
                case 1:
                    return (newlineInXml + Capitalize(subjectPronoun) + " presented " + prep + " ");
                case 2:
                    return ("<newline/>In addition, " + subjectPronoun + " presented " + prep + " ");
                case 3:
                    return ("<newline/>The patient also presented " + prep + " ");
                case 4:
                    return (newlineInXml + Capitalize(subjectPronoun) + " next presented " + prep + " ");
                default:
                    return (newlineInXml + Capitalize(subjectPronoun) + " also presented " + prep + " ");
            }
        }
    }
}
