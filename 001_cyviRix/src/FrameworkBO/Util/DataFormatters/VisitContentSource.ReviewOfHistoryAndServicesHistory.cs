/*
 * Builds parts of a visit note's XML output from the visit, patient, options and object context
 * that the partial class holds. GetReviewOfHistoryInfo turns the history groups checked on the
 * visit's complexity record into one sentence. GetDateInfo, GetVisitActionItem and
 * GetActivitySinceLastVisit each write a single field. GetServicesHistoryInfo walks the ordered
 * and then the performed service lists and drops entries from visit types the options hide. It
 * writes each non-empty list twice, as formatted text and as a table built by
 * FormatServicesHistoryTable. All output goes through the shared writer, so each method adds its
 * elements wherever the writer currently stands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.Framework.Types;
using FrameworkBO.Util;

namespace FrameworkBO.Util.DataFormatters
{
    public partial class VisitContentSource : ContentSourceBase
    {
        private void GetReviewOfHistoryInfo()
        {
            VisitComplexity visitComplexity = visit.VisitComplexityVisit;
            // With no complexity record the method returns before FormatElement, so no paragraph
            // element is written at all. If groups exist but none are checked, an empty paragraph
            // is still written below.
            if (visitComplexity == null)
                return;
            StringBuilder reviewOfHistory = new StringBuilder("");
            // The as-of date is the visit date plus one day less one second, so a visit date of 3
            // May 00:00 gives 3 May 23:59:59.
            objectContext.FetchEntityList("LoadHistoryItemsPresent", "@PatientUid", visit.PatientUid, "@VisitUid", visit.VisitUid, "@AsOfDate", visit.VisitDate.DateTime.AddDays(1).AddSeconds(-1), "@EnforceVisitSecurity", true, "@UserUid", ServerRuntimeContext.CurrentUser);
            FetchSpecification fs = new FetchSpecification(typeof(ListHistoryGroup));
            // Groups are kept when their GenderUid matches the null argument or the patient's
            // gender, and when they are type 1, not hidden and not inactive.
            fs.Qualifier = Qualifier.Format("GroupTypeID=1 AND (GenderUid={0} OR GenderUid={1}) AND BusinessObject.Hide=0 AND Inactive=0", null, patient.Person.GenderUid);
            IEntityObjectList<ListHistoryGroup> histGroupList = null;

            // Either reads matching objects already held in the context or queries through the
            // factory. Both paths feed the same null and count check.
            if (UseContextObjects)
                histGroupList = (IEntityObjectList<ListHistoryGroup>)objectContext.GetLocalObjects(fs);
            else
                histGroupList = new ListHistoryGroupFactory(objectContext).Find(fs);
            if (histGroupList != null && histGroupList.Count > 0)
            {
                // The sort uses the provider's clinic center and the provider, and that order sets
                // the order of names in the sentence.
                histGroupList.Sort(new KdbUtilities.Comparer(visit.Provider.ClinicCenterUid, visit.ProviderUid));
                // The replacements run in this order, so "Vital History" becomes "vitals" before "
                // history" is stripped. "Family History" gives "family", "Problem/Diagnosis
                // History" gives "medical" and "Envt Allergy History" gives "environment allergy".
                var checkedItemsNames = histGroupList.ToList().Where(x => VisitComplexity.GetComplexityChecked(x, visitComplexity)).ToList()
                    .Select(x => x.Name.ToLower().Replace("vital history", "vitals").Replace(" history", "").Replace("envt allergy", "environment allergy").Replace("problem/diagnosis", "medical").Replace("specialty q&a", "specialty")).ToList();
                if (checkedItemsNames?.Count > 0)
                {
                    reviewOfHistory.Append("<newline/>I reviewed the documented " + CommaSeparatedList(new ArrayList(checkedItemsNames), " and "));
                    // The ending follows the count of names: one name gives " history.", two or
                    // more give " histories.".
                    reviewOfHistory.Append(checkedItemsNames.Count == 1 ? " history." : " histories.");
                }
            }
            FormatElement(FieldNames.ReviewOfHistoryParagraph.ToString(), reviewOfHistory.ToString());
        }

        /*this function will format time fields... but will not cause unread items for empty value*/
        private void GetDateInfo()
        {
            if (visit.DefaultStartTime.Date != DateTime.MinValue)
                FormatDateNode(FieldNames.StartTime.ToString(), visit.DefaultStartTime);
            if (visit.DefaultEndTime.Date != DateTime.MinValue)
                FormatDateNode(FieldNames.EndTime.ToString(), visit.DefaultEndTime);
        }

        private void GetVisitActionItem()
        {
            FormatHtmlString(FieldNames.VisitActionItem.ToString(), visit.VisitActionItem);
        }

        private void GetActivitySinceLastVisit()
        {
            // Uses only the first record's notes. An empty list or null notes yields an empty
            // string, and then nothing is written.
            string aslv = visit.ASLVAdditionalInformationVisit.FirstOrDefault()?.NotesHTML ?? string.Empty;
            if (string.IsNullOrEmpty(aslv))
                return;
            FormatHtmlString(FieldNames.ActivitySinceLastVisit.ToString(), aslv);
        }
        private void GetServicesHistoryInfo()
        {
            // When NeedsServicesHistory says no, neither the ordered nor the performed element is
            // written.
            if (!NeedsServicesHistory(null))
                return;
            StringBuilder servicesHistory = new StringBuilder("");
            ArrayList servicesHistoryList = new ArrayList();
            VisitFactory visitFactory = new VisitFactory(objectContext);
            Visit serviceVisit = null;
            List<string[]> rows = new List<string[]>();

            if (serviceOrderedHistoryList != null && serviceOrderedHistoryList.Count > 0)
            {
                foreach (ViewResultTracking vrt in serviceOrderedHistoryList)
                {
                    if (vrt.VisitUid != Guid.Empty)
                    {
                        // serviceVisit is reused while consecutive entries share a VisitUid, so a
                        // run of entries from one visit loads it once. It also carries over into
                        // the performed loop.
                        if ((serviceVisit == null) || (serviceVisit.VisitUid != vrt.VisitUid))
                            serviceVisit = visitFactory.FindObject(vrt.VisitUid);
                        // An entry is skipped when its visit is a lab, private, refill or Rx
                        // change, or strike-out visit and the matching rpnOptions flag is off. If
                        // rpnOptions is null, all four types are skipped. Entries with an empty
                        // VisitUid, or whose visit has an empty type, are always kept.
                        if ((serviceVisit.VisitTypeUid != Guid.Empty) &&
                           ((((serviceVisit.VisitTypeUid == SystemGuid.VisitType_Lab) && ((rpnOptions == null) || !rpnOptions.ShowLabVisits)) ||
                               ((serviceVisit.VisitTypeUid == SystemGuid.VisitType_Private) && ((rpnOptions == null) || !rpnOptions.ShowPrivateVisits)) ||
                               (((serviceVisit.VisitTypeUid == SystemGuid.VisitType_Refill) || (serviceVisit.VisitTypeUid == SystemGuid.VisitType_RxChange)) && ((rpnOptions == null) || !rpnOptions.ShowRefillVisits)) ||
                               ((serviceVisit.VisitTypeUid == SystemGuid.VisitType_StrikeOut) && ((rpnOptions == null) || !rpnOptions.ShowStruckOutVisits)))))
                            continue;
                    }
                    // The heading is added only before the first kept entry. If every entry is
                    // filtered out, the list stays empty and no element is written.
                    if (servicesHistoryList.Count == 0)
                    {
                        servicesHistoryList.Add("Overall, these services have been ordered:  ");
                    }
                    // Each kept entry is recorded twice, as one text line for the formatted list
                    // and as a three-cell row for the table.
                    servicesHistoryList.Add(vrt.CPT + "--" + vrt.Description + ", ordered on: " +
                        vrt.OrderDate.ToShortDateString() + ", current status: " + vrt.Status);
                    string[] row = new string[3];
                    row[0] = vrt.CPT + "--" + vrt.Description;
                    row[1] = vrt.OrderDate.ToShortDateString();
                    row[2] = vrt.Status;
                    rows.Add(row);
                }
                if (servicesHistoryList.Count > 0)
                {
                    // The prefixed wrapper holds both the formatted list and the table, so its end
                    // element must come after both.
                    writer.WriteStartElement(Prefix + FieldNames.ServicesOrderedHistory.ToString());
                    FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(servicesHistoryList), false, false);

                    FormatServicesHistoryTable(rows);
                    writer.WriteEndElement();
                }
            }
            // The rows are cleared so that the performed table does not repeat the ordered rows.
            // serviceVisit is deliberately left as it is.
            rows.Clear();
            if (servicePerformedHistoryList != null && servicePerformedHistoryList.Count > 0)
            {
                // This resets the shared list so the performed heading is added again for the
                // first kept performed entry.
                servicesHistoryList.Clear();
                servicesHistory.Length = 0;
                foreach (ViewResultTracking vrt in servicePerformedHistoryList)
                {
                    if (vrt.VisitUid != Guid.Empty)
                    {
                        if ((serviceVisit == null) || (serviceVisit.VisitUid != vrt.VisitUid))
                            serviceVisit = visitFactory.FindObject(vrt.VisitUid);
                        if ((serviceVisit.VisitTypeUid != Guid.Empty) &&
                           ((((serviceVisit.VisitTypeUid == SystemGuid.VisitType_Lab) && ((rpnOptions == null) || !rpnOptions.ShowLabVisits)) ||
                               ((serviceVisit.VisitTypeUid == SystemGuid.VisitType_Private) && ((rpnOptions == null) || !rpnOptions.ShowPrivateVisits)) ||
                               (((serviceVisit.VisitTypeUid == SystemGuid.VisitType_Refill) || (serviceVisit.VisitTypeUid == SystemGuid.VisitType_RxChange)) && ((rpnOptions == null) || !rpnOptions.ShowRefillVisits)) ||
                               ((serviceVisit.VisitTypeUid == SystemGuid.VisitType_StrikeOut) && ((rpnOptions == null) || !rpnOptions.ShowStruckOutVisits)))))
                            continue;
                    }
                    if (servicesHistoryList.Count == 0)
                    {
                        servicesHistoryList.Add("Overall, these services have been performed:  ");
                    }

                    // Performed entries use the same text and the same OrderDate column as ordered
                    // entries.
                    servicesHistoryList.Add(vrt.CPT + "--" + vrt.Description + ", ordered on: " +
                        vrt.OrderDate.ToShortDateString() + ", current status: " + vrt.Status);
                    string[] row = new string[3];
                    row[0] = vrt.CPT + "--" + vrt.Description;
                    row[1] = vrt.OrderDate.ToShortDateString();
                    row[2] = vrt.Status;
                    rows.Add(row);
                }
                if (servicesHistoryList.Count > 0)
                {
                    writer.WriteStartElement(Prefix + FieldNames.ServicesPerformedHistory.ToString());
                    FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(servicesHistoryList), false, false);
                    FormatServicesHistoryTable(rows);
                    writer.WriteEndElement();
                }
            }

        }

        /// <summary>
        /// Writes a Table element with three Header elements followed by one Row per entry. Nothing
        /// is written when there are no rows.
        /// </summary>
        private void FormatServicesHistoryTable(List<string[]> rows)
        {
            if (rows.Count > 0)
            {
                writer.WriteStartElement("Table");
                List<string> attributes = new List<string>();
                // Each header receives four attribute strings: _fieldName, the column label,
                // "Width" and "15".
                attributes.Add(_fieldName);
                attributes.Add("Description");
                attributes.Add("Width");
                attributes.Add("15");
                FormatElementNoPrefix(FieldNames.Header.ToString(), "", attributes);
                // The list is cleared so that the next header starts with only its own four
                // attribute strings.
                attributes.Clear();

                attributes.Add(_fieldName);
                attributes.Add("Ordered");
                attributes.Add("Width");
                attributes.Add("15");
                FormatElementNoPrefix(FieldNames.Header.ToString(), "", attributes);
                attributes.Clear();

                attributes.Add(_fieldName);
                attributes.Add("Status");
                attributes.Add("Width");
                attributes.Add("15");
                FormatElementNoPrefix(FieldNames.Header.ToString(), "", attributes);
                attributes.Clear();

                foreach (string[] row in rows)
                {
                    // Each row writes one Column per array cell. Callers always pass three cells,
                    // which match the three headers.
                    writer.WriteStartElement(FieldNames.Row.ToString());
                    foreach (string col in row)
                    {
                        FormatElementNoPrefix(FieldNames.Column.ToString(), col);
                    }
                    writer.WriteEndElement();

                }
                // This closes the Table element. The caller then closes the wrapper element around
                // it.
                writer.WriteEndElement();
            }
        }
    }
}
