/*
 * Writes the family history and procedure history sections of the patient history output as XML
 * through the shared writer. Each section holds a "List" element of one-line "Item" texts and,
 * when any row qualifies, a "Collection" element of "CollectionItem" entries built from
 * label/value string pairs. Family history comes from the loaded patientFamilyHistoryList and is
 * filtered against asOfDate. Procedure histories cover several fixed history groups plus groups
 * named in the requestedFieldsForInfo XML. Each named group gets complete,
 * complete-without-deleted and current lists. Every method closes the elements it opens, so the
 * writer is left at the same depth it was called at.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters;

namespace FrameworkBO.Util.DataFormatters
{
    public partial class HistoryContentSource : ContentSourceBase
    {
        /// <summary>
        /// Emits one "Item" text line and one label/value detail list per qualifying family history
        /// row. The Item lines go inside "List" and the detail lists go in a trailing "Collection",
        /// both under the Prefix + fieldName element.
        /// </summary>
        private void FormatFamilyHistory(string fieldName)
        {
            // With no rows the method returns before writing anything, so the output has no
            // element for this field at all, not even an empty one.
            if (patientFamilyHistoryList == null || patientFamilyHistoryList.Count == 0)
                return;

            //build a string
            var list = new StringBuilder();
            // Each inner list alternates label and value, for example ["Relationship", "Paternal
            // Uncle", "Disease", "Asthma", "RecordedDate", date, "Notes", " "]. The number of
            // pairs varies, because "Disease" is added only when there is something to show.
            var collection = new List<List<string>>();
            writer.WriteStartElement(Prefix + fieldName);
            writer.WriteStartElement("List");
            // Sorts the shared field in place, so later readers of patientFamilyHistoryList see
            // this order too.
            this.patientFamilyHistoryList.Sort(new SortFamilyHistoryComparer());
            foreach (PatientFamilyHistory familyHistory in this.patientFamilyHistoryList)
            {
                // A row is kept only if it has no inactive date, is not deleted, has a recorded
                // date, and was recorded on or before asOfDate. A row recorded after asOfDate is
                // left out as if it did not exist yet.
                if (familyHistory.IsDBNullValue("InactiveDate") 
                    && !familyHistory.IsDelete)
                {
                    //this appears to be a rare issue but will go through and throw an exception for a serialized item that somehow has no recordeddate 
                    if (familyHistory.RecordDateTimeNull != null
                        && !(familyHistory.RecordDateTime > asOfDate))
                    { 
                        string fh_relationship = FormatFamilyHistoryRelationship(familyHistory);
                        // details is filled in step with the text line in list. The text line uses
                        // spaced labels such as "Relationship:  ", while details uses bare labels.
                        var details = new List<string>
                                          {
                                              "Relationship",
                                              fh_relationship
                                          };

                        // list is reused across rows, so it must be cleared before each row's text
                        // is built.
                        list.Clear();
                        list.Append("Relationship:  ");
                        list.Append(fh_relationship);

                        // Diseases are joined with "; ", and each is prefixed "Denies " when
                        // denied. Only diseases that ShouldShowHistoryItem accepts for their
                        // active/inactive dates at asOfDate are included.
                        var diseaseList = new StringBuilder();
                        foreach (PatientFamilyHistoryDisease disease in familyHistory.PatientFamilyHistoryDiseasePatientFamilyHistory)
                        {
                            if (_historyFormatter.ShouldShowHistoryItem(disease.ActiveDate, disease.InactiveDate, asOfDate))
                            {
                                // When the row's own column named by _fieldName is null, the name
                                // comes from the linked Disease record, but only if DiseaseUid is
                                // set. Otherwise the row's own Name is used.
                                if (disease.IsDBNullValue(_fieldName))
                                {
                                    if (disease.DiseaseUid != Guid.Empty)
                                    {
                                        if (diseaseList.Length > 0)
                                            diseaseList.Append("; ");
                                        if (disease.Denies)
                                            diseaseList.Append("Denies ");
                                        diseaseList.Append(disease.Disease.Name);
                                    }
                                }
                                else
                                {
                                    if (diseaseList.Length > 0)
                                        diseaseList.Append("; ");
                                    if (disease.Denies)
                                        diseaseList.Append("Denies ");
                                    diseaseList.Append(disease.Name);
                                }

                                // The cause-of-death marker and the trimmed notes attach to
                                // whichever disease was just appended. Notes that are only
                                // whitespace are ignored.
                                if (disease.IsCauseOfDeath)
                                    diseaseList.Append(" (cause of death)");

                                if (!disease.IsDBNullValue("Notes") && disease.Notes.Trim().Length > 0)
                                    diseaseList.Append(" " + disease.Notes.Trim());
                            }
                        }

                        // Shown diseases take precedence over the NoKnownDisease flag. The flag's
                        // text is used only when no disease survived the filters.
                        if (diseaseList.Length > 0)
                        {
                            list.Append("  Disease:  ");
                            list.Append(diseaseList.ToString());
                            details.Add("Disease");
                            details.Add(diseaseList.ToString());
                        }
                        else if (familyHistory.NoKnownDisease)
                        {
                            list.Append("  (no known diseases)  ");
                            details.Add("Disease");
                            details.Add("No Known Diseases");

                        }

                        if (familyHistory.RecordDateTimeNull != null)
                        {
                            list.Append("  Recorded Date:  ");
                            list.Append(familyHistory.RecordDateTime.ToString(dateFormatMdy));

                            details.Add("RecordedDate");
                            details.Add(familyHistory.RecordDateTime.ToString(dateFormatMdy));
                        }

                        // Unlike "Disease", the "Notes" pair is always present and uses a single
                        // space as its value when there are no notes.
                        if (!familyHistory.IsDBNullValue("Notes"))
                        {
                            list.Append("  Notes:  ");
                            list.Append(familyHistory.Notes);
                            details.Add("Notes");
                            details.Add(familyHistory.Notes);
                        }
                        else
                        {
                            details.Add("Notes");
                            details.Add(" ");
                        }

                        // The Item element is written right away inside the open "List". The
                        // details are held back until "List" is closed, because the "Collection"
                        // is its sibling.
                        FormatElementNoPrefix("Item", list.ToString());
                        collection.Add(details);
                    }
                }
            }

            // Closes "List". Collection is written only if at least one row passed the filters,
            // though the field element itself is still closed below.
            writer.WriteEndElement();

            if (collection.Count > 0)
            {
                writer.WriteStartElement("Collection");
                foreach (var collItem in collection)
                {
                    FormatElementNoPrefix("CollectionItem", "", collItem);
                }
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds the relationship text. Example: a paternal row whose relationship is "Uncle" and
        /// whose named column is null gives "Paternal Uncle", followed by whatever
        /// FormatFamilyHistoryAge returns.
        /// </summary>
        private string FormatFamilyHistoryRelationship(PatientFamilyHistory familyHistory)
        {
            StringBuilder bldr = new StringBuilder();
            // If both flags were set, "Paternal " wins because it is checked first.
            if (familyHistory.IsPaternal)
                bldr.Append("Paternal ");
            else if (familyHistory.IsMaternal)
                bldr.Append("Maternal ");

            bldr.Append(familyHistory.HxRelationship.Name);
            // The individual's name is appended after " - " only when the column named by
            // _fieldName has a value.
            if (!familyHistory.IsDBNullValue(_fieldName))
                bldr.Append(" - " + familyHistory.Name);

            bldr.Append(FormatFamilyHistoryAge(familyHistory));
            return bldr.ToString();
        }

        /// <summary>
        /// Writes the fixed procedure history fields first, then any dynamically requested groups.
        /// Nothing is written when NeedsProcedureHistory returns false.
        /// </summary>
        private void GetProcedureHistory()
        {
            if (!NeedsProcedureHistory())
                return;

            // SurgicalHistory and CompleteSurgicalHistory both read the surgical history group and
            // differ only in the field name passed on.
            FormatProcedureHistory(FieldNames.SurgicalHistory.ToString(), SystemGuid.HistoryGroupSurgicalHistory, false);
            FormatProcedureHistory(FieldNames.CompleteSurgicalHistory.ToString(), SystemGuid.HistoryGroupSurgicalHistory, false);
            FormatProcedureHistory(FieldNames.DiabetesProcedureHistory.ToString(), SystemGuid.HistoryGroupDiabetes, false);
            FormatProcedureHistory(FieldNames.PreventativeCareHistory.ToString(), SystemGuid.HistoryGroupPreventativeCare, false);
            // Dynamic groups all share the ProcedureHistory field name and are told apart by the
            // dynamicId attribute on each element.
            FormatDynamicProcedureHistories(FieldNames.ProcedureHistory.ToString());
        }

        /// <summary>
        /// Wraps one dynamic group in Prefix + fieldName, tagged with the group's Guid. Inside, it
        /// nests the complete, complete-without-deleted and current lists, each named with its own
        /// suffix.
        /// </summary>
        private void FormatDynamicProcedureHistory(string fieldName, Guid procedureHistoryUid)
        {
            writer.WriteStartElement(Prefix + fieldName);
            writer.WriteAttributeString(dynamicId, procedureHistoryUid.ToString());

            // If either source list is empty, the inner elements are skipped, but this wrapper
            // element and its attribute are still written.
            FormatCompleteProcedureHistory(fieldName, procedureHistoryUid);
            FormatCurrentProcedureHistory(fieldName, procedureHistoryUid);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one procedure list under Prefix + fieldName + suffix in the same List/Collection
        /// layout as family history. Rows keep the order of pphl.
        /// </summary>
        private void FormatPatientProcedureHistoryList(string fieldName, string suffix, List<PatientProcedureHistory> pphl)
        {
            var list = new StringBuilder();
            var collection = new List<List<string>>();

            writer.WriteStartElement(Prefix + fieldName + suffix);
            writer.WriteStartElement("List");

            foreach (PatientProcedureHistory procedureHistory in pphl)
            {
                // Deleted rows are dropped only from the list whose suffix is
                // _completeHistoryExclude. Every other list keeps them and renders them struck
                // through further down.
                if (!procedureHistory.IsDelete || suffix != _completeHistoryExclude)
                {
                    list.Clear();
                    // For procedures, details always carries exactly four pairs in a fixed order:
                    // the pair labelled by _fieldName, then "Performed", "Notes" and "Negation".
                    var details = new List<string>();
                    if (!procedureHistory.IsDBNullValue("FullDescription"))
                    {
                        list.Append(procedureHistory.FullDescription);
                        details.Add(_fieldName);
                        if (procedureHistory.IsDelete)
                        {
                            details.Add(FormatWithStrikethru(list.ToString()));
                        }
                        else
                        {
                            details.Add(list.ToString());
                        }
                    }
                    else
                    {
                        details.Add(_fieldName);
                        if (procedureHistory.IsDelete)
                        {
                            details.Add(" ");
                        }
                        else
                        {
                            details.Add(FormatWithStrikethru(" "));
                            
                        }
                    }

                    
                    // The time frame shows the Answer when there is one, otherwise the fuzzy date,
                    // otherwise the raw Value.
                    if (!procedureHistory.IsDBNullValue("PerformTimeFrame"))
                    {
                        //this could be either the answer, or the fuzzy date
                        string answer = "";
                        if (procedureHistory.PerformTimeFrame.Answer != null)
                            answer = procedureHistory.PerformTimeFrame.Answer;
                        else if (procedureHistory.PerformTimeFrame.FuzzyDate != null)
                            answer = procedureHistory.PerformTimeFrame.FuzzyDate.Value.ToString();
                        else
                            answer = procedureHistory.PerformTimeFrame.Value;

                        // An empty answer adds nothing to the text line, so "Performed:" appears
                        // only when there is something to show.
                        if (!String.IsNullOrEmpty(answer))
                        {
                            list.Append("  Performed: ");
                            list.Append(answer);
                            details.Add("Performed");
                            if (procedureHistory.IsDelete)
                            {
                                details.Add(FormatWithStrikethru(answer));
                            }
                            else
                            {
                                details.Add(answer);
                            }
                            
                        }
                        else
                        {
                            details.Add("Performed");
                            if (procedureHistory.IsDelete)
                            {
                                details.Add(" ");
                            }
                            else
                            {
                                details.Add(FormatWithStrikethru(" "));
                                
                            }
                        }
                    }
                    else
                    {
                        details.Add("Performed");
                        if (procedureHistory.IsDelete)
                        {
                            details.Add(" ");
                        }
                        else
                        {
                            details.Add(FormatWithStrikethru(" "));   
                        }
                    }

                    if (!procedureHistory.IsDBNullValue("Notes"))
                    {
                        list.Append("  Notes: ");
                        list.Append(procedureHistory.Notes);
                        details.Add("Notes");
                        if (procedureHistory.IsDelete)
                        {
                            details.Add(FormatWithStrikethru(procedureHistory.Notes));
                        }
                        else
                        {
                            details.Add(procedureHistory.Notes);   
                        }
                        
                    }
                    else
                    {
                        details.Add("Notes");
                        if (procedureHistory.IsDelete)
                        {
                            details.Add(" ");
                        }
                        else
                        {
                            details.Add(FormatWithStrikethru(" ")); 
                            
                        }
                    }

                    // All three checks must pass before the negation text is used, so that neither
                    // a missing reason record nor a reason with no name gets dereferenced.
                    if (procedureHistory.NegationReasonUid != Guid.Empty
                        && procedureHistory.NegationReason != null
                        && procedureHistory.NegationReason.Name != null)
                    {
                        // This label has one leading space, while the others in the line have two.
                        list.Append(" Negation: " + procedureHistory.NegationReason.Name);
                        details.Add("Negation");
                        if (procedureHistory.IsDelete)
                        {
                            details.Add(FormatWithStrikethru(procedureHistory.NegationReason.Name));
                        }
                        else
                        {
                            details.Add(procedureHistory.NegationReason.Name); 
                        }
                    }
                    else
                    {
                        details.Add("Negation");
                        if (procedureHistory.IsDelete)
                        {
                            details.Add(" ");
                        }
                        else
                        {
                            details.Add(FormatWithStrikethru(" "));    
                        }
                    }
                    // For deleted rows, the whole text line is struck through, on top of any
                    // strikethrough already applied to individual detail values.
                    if (procedureHistory.IsDelete)
                    {
                        FormatElementNoPrefix("Item", FormatWithStrikethru(list.ToString()));
                    }
                    else
                    {
                        FormatElementNoPrefix("Item", list.ToString());
                    }
                    collection.Add(details);
                }
            }

            // Closes "List". The "Collection" that follows holds exactly one CollectionItem per
            // Item written above.
            writer.WriteEndElement();

            if (collection.Count > 0)
            {
                writer.WriteStartElement("Collection");
                foreach (var collItem in collection)
                {
                    FormatElementNoPrefix("CollectionItem", "", collItem);
                }
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes two lists from the same rows of one history group. The _completeHistory list
        /// keeps deleted rows struck through, and the _completeHistoryExclude list drops them.
        /// </summary>
        private void FormatCompleteProcedureHistory(string fieldName, Guid procedureHistoryUid)
        {
            // The sibling context is disposed on leaving the block, so every row is read and
            // formatted inside it.
            using (ObjectContext context = objectContext.CreateSiblingContext())
            {
                IEntityObjectList<PatientProcedureHistory> pphl = null;

                // Rows are either loaded fresh for this patient, visit scope, asOfDate and group,
                // or taken from the preloaded patientProcedureHistoryList. Restricted visit Guids
                // are passed only when restrictedPatient is set.
                if (!UseContextObjects)
                {
                    ProcedureHistoryUtility phb = new ProcedureHistoryUtility(patientUid, WithinVisit, asOfDate, context, restrictedPatient?.RestrictedVisitUids, procedureHistoryUid);

                    pphl = phb.GetPatientHistoryList(asOfDate);
                }
                else
                {
                    pphl = patientProcedureHistoryList;
                }

                // An empty source writes neither list for this group.
                if (pphl == null || pphl.Count == 0)
                    return;

                // The group filter is still applied to loaded rows because the preloaded list can
                // hold rows from any group. Ordering is by term, then description, then newest
                // ActiveDate and highest Sequence first.
                var cachedPphl = pphl
                    .Cast<PatientProcedureHistory>()
                    .Where(pph => pph.HistoryGroupUid == procedureHistoryUid)
                    .OrderBy(pph => pph.TermName)
                    .ThenBy(pph => pph.ShortDescription)
                    .ThenByDescending(pph => pph.ActiveDate)
                    .ThenByDescending(pph => pph.Sequence)
                    .ToList();

                // The same cached list is passed to both calls. Only the suffix decides whether
                // deleted rows are dropped.
                FormatPatientProcedureHistoryList(fieldName, _completeHistory, cachedPphl);

                FormatPatientProcedureHistoryList(fieldName, _completeHistoryExclude, cachedPphl);
            }
        }

        /// <summary>
        /// Writes the _currentHistory list, which has one row per GroupingUid: the newest revision,
        /// left out when that revision is deleted.
        /// </summary>
        private void FormatCurrentProcedureHistory(string fieldName, Guid procedureHistoryUid)
        {
            using (ObjectContext context = objectContext.CreateSiblingContext())
            {
                IEntityObjectList<PatientProcedureHistory> pphl = null;

                if (!UseContextObjects)
                {
                    ProcedureHistoryUtility phb = new ProcedureHistoryUtility(patientUid, WithinVisit, asOfDate, context, restrictedPatient?.RestrictedVisitUids, procedureHistoryUid);

                    pphl = phb.GetPatientHistoryList(asOfDate);
                }
                else
                {
                    pphl = patientProcedureHistoryList;
                }

                if (pphl == null || pphl.Count == 0)
                    return;

                // Rows are grouped by GroupingUid so that the revisions of one history entry are
                // weighed against each other.
                var cachedPphl = pphl
                    .Cast<PatientProcedureHistory>()
                    .Where(pph => pph.HistoryGroupUid == procedureHistoryUid)
                    .GroupBy(pph => pph.GroupingUid)
                    .Select(pphGroup =>
                        {
                            // Picks the newest ActiveDate. On a tie, the row flagged
                            // IsCurrentHistoryRow comes first because true sorts above false in
                            // descending order, and then the higher Sequence wins.
                            var latest = pphGroup
                                .OrderByDescending(pph => pph.ActiveDate)
                                .ThenByDescending(pph => pph.IsCurrentHistoryRow)
                                .ThenByDescending(pph => pph.Sequence)
                                .FirstOrDefault();

                            // A deleted latest revision hides the whole entry, even when older
                            // revisions of it are not deleted. As a result, every row in the
                            // current list has IsDelete false.
                            if (latest?.IsDelete ?? true)
                                return null;

                            return latest;
                        })
                    .Where(pph => pph != null)
                    .OrderBy(pph => pph.TermName)
                    .ToList();

                // The current list is ordered by TermName alone.
                FormatPatientProcedureHistoryList(fieldName, _currentHistory, cachedPphl);
            }
        }

        /// <summary>
        /// Reads the requested fields XML and writes one dynamic procedure history element per
        /// matching request, in document order.
        /// </summary>
        private void FormatDynamicProcedureHistories(string fieldName)
        {
            // Missing or malformed request XML simply means no dynamic groups are written. The
            // validity check keeps XElement.Parse below from being reached with bad input.
            if (string.IsNullOrEmpty(requestedFieldsForInfo)
                || !XmlUtilities.IsValidXmlString(requestedFieldsForInfo))
            {
                return;
            }

            List<Guid> procedureHistoryUids = new List<Guid>();

            // Only the root's direct child elements are examined.
            XElement requestedFieldsForInfoXml = XElement.Parse(this.requestedFieldsForInfo);

            List<XElement> requestedFieldNames = requestedFieldsForInfoXml.Elements().ToList();

            // A child matches when its attribute named by _fieldName equals Prefix + fieldName and
            // its dynamicId attribute parses as a Guid. Children whose dynamicId is missing or
            // unparsable are skipped.
            procedureHistoryUids = requestedFieldNames
                .Where(field => field.Attribute(_fieldName)?.Value == Prefix + fieldName
                    && Guid.TryParse(field.Attribute(dynamicId)?.Value, out _)
                )
                .Select(field =>
                {
                    // The filter above already guaranteed the parse succeeds. Duplicate Guids are
                    // not removed, so a group requested twice is written twice.
                    Guid.TryParse(field.Attribute(dynamicId)?.Value, out Guid value);
                    return value;
                }).ToList(); 

            // Each Guid produces its own wrapper element through FormatDynamicProcedureHistory.
            procedureHistoryUids.ForEach(uid =>
            {
                FormatDynamicProcedureHistory(fieldName, uid);
            });
        }
    }
}
