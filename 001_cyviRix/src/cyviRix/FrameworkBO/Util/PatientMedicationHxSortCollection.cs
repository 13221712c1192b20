/*
 * Groups a patient's medication history into ordered, labelled sections for display. The
 * constructor turns up to three sort-group Guids and two filter Guids into an ordered list of
 * grouping keywords and show/hide flags. PreLoadDrugClass can cache the drug class names that the
 * Class grouping needs, so it should run before medications are added. Each Add filters a
 * medication, builds a '|'-separated path tag (display text) and sort tags for it, and files it
 * into the group that shares that path, re-sorting drugGroup each time. getPaths then compares a
 * group's path with the previous group's path and returns only the heading levels that change.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Util
{
    public class PatientMedicationHxSortCollection
    {
        /// <summary>
        /// Caps how many heading levels getPaths walks; it equals the number of sort-group slots
        /// the constructor accepts.
        /// </summary>
        public const int MAX_MEDICATION_HX_GROUPS = 3;
        /// <summary>
        /// Grouping choices arrive as Guids and are matched against these lowercase hyphenated
        /// strings; a Guid that matches none selects no keyword.
        /// </summary>
        public const string MEDICATIONHXGROUP_ACTIVE = "c99d832a-3500-4517-a6c5-5dee36e57dfc";
        public const string MEDICATIONHXGROUP_CLASS = "0cc84f6c-9ed5-43b6-aa5e-da2cf6dd7e14";
        public const string MEDICATIONHXGROUP_DIAGNOSIS = "0b1add6a-5765-4ef6-a6d4-e67d009cd2b1";
        public const string MEDICATIONHXGROUP_MAINTENANCE = "592990af-9d41-4b62-928e-2c60626cc0ed";
        public const string MEDICATIONHXGROUP_NAME = "cb8cad83-8cbb-4131-b145-5333e20a334c";
        public const string MEDICATIONHXGROUP_STARTDATE = "f8a87454-3882-4cef-a70b-b452a5fa6dd6";
        public const string MEDICATIONHXGROUP_CATEGORY = "4c299438-7a2d-4204-abda-d005414ef29e";
        public const string MEDICATIONHXGROUP_HIGHRISK = "ea81a4a8-3484-4dfc-8a6d-1f5e6fa186c0";
        /// <summary>
        /// Filter choices; a Guid that matches none leaves the related Show flags at their default
        /// of true.
        /// </summary>
        public const string MEDICATIONHXACTIVEFILTER_ALL = "502d3607-1aee-4ff4-9345-ebc2aa7ab59a";
        public const string MEDICATIONHXACTIVEFILTER_ACTIVE = "51c75151-844a-4c05-a094-bbfa1f5154c8";
        public const string MEDICATIONHXACTIVEFILTER_INACTIVE = "9ba7148e-674e-4d6a-bca6-e914b84f0dd6";
        public const string MEDICATIONHXMAINTENANCEFILTER_ALL = "80a1c8b1-e4a0-4d28-ac6f-0bac5b7e1d53";
        public const string MEDICATIONHXMAINTENANCEFILTER_MAINTENANCE = "ef8761bb-3fa0-4f66-8238-e0a9b4b0f4d1";
        public const string MEDICATIONHXMAINTENANCEFILTER_NONMAINTENANCE = "855345e3-c0bf-4b1a-8f6e-e92960cdad2a";
        
        /// <summary>
        /// Set by initConstructor: true only when two or more grouping levels are in effect.
        /// </summary>
        public bool PrintGroupLabels = false;
        public bool ShowActive = true;
        public bool ShowInActive = true;
        public bool ShowMaintenance = true;
        public bool ShowNonMaintenance = true;
        /// <summary>
        /// Groups in display order; Add re-sorts this list after every insertion, passing a group
        /// as the comparer.
        /// </summary>
        public List<PatientMedicationHxSortGroup> drugGroup = new List<PatientMedicationHxSortGroup>();
        /// <summary>
        /// Maps a path tag to its group in drugGroup, so a medication with an existing path joins
        /// that group instead of creating a duplicate.
        /// </summary>
        private Dictionary<string, PatientMedicationHxSortGroup> drugGroupDictionary = new Dictionary<string, PatientMedicationHxSortGroup>();
        private DateTime mVisitDate;
        /// <summary>
        /// Ordered grouping keywords with no duplicates; each keyword becomes one ' |'-terminated
        /// segment of every tag, in this order.
        /// </summary>
        private List<string> mSortByPref = new List<string>();
        /// <summary>
        /// Drug class rows loaded by PreLoadDrugClass; null until loaded and again after
        /// UnloadDrugClass.
        /// </summary>
        private IEntityObjectList<ViewFindDrugClass> _viewFindDrugClassList;
                
        /// <summary>
        /// Packs the raw Guids into a criteria object and leaves all setup to initConstructor.
        /// </summary>
        public PatientMedicationHxSortCollection(DateTime visitDate, 
            Guid SortGroup0, Guid SortGroup1, Guid SortGroup2, Guid FilterActive, Guid FilterMaintenance)
        {
            PatientMedicationHxSortCriteria criteria = new PatientMedicationHxSortCriteria();
            criteria.SortGroup0 = SortGroup0;
            criteria.SortGroup1 = SortGroup1;
            criteria.SortGroup2 = SortGroup2;
            criteria.FilterActive = FilterActive;
            criteria.FilterMaintenance = FilterMaintenance;
            initConstructor(visitDate, criteria);
        }
        

        /// <summary>
        /// Translates criteria into mSortByPref and the Show flags. Each sort slot maps to at most
        /// one keyword, and unknown Guids and repeats are skipped, so choosing Name, Name, Class
        /// yields [Name, Class]. With no valid choice the list falls back to the single keyword
        /// Active.
        /// </summary>
        private void initConstructor(DateTime visitDate, PatientMedicationHxSortCriteria criteria)
        {
            mVisitDate = visitDate;
            string item;

            /* assign Sort order */
            item = "";
            switch (criteria.SortGroup0.ToString().ToLower())
            {
                case MEDICATIONHXGROUP_ACTIVE:
                    item = "Active";
                    break;
                case MEDICATIONHXGROUP_CLASS:
                    item = "Class";
                    break;
                case MEDICATIONHXGROUP_DIAGNOSIS:
                    item = "Diagnosis";
                    break;
                case MEDICATIONHXGROUP_MAINTENANCE:
                    item = "Maintenance";
                    break;
                case MEDICATIONHXGROUP_NAME:
                    item = "Name";
                    break;
                case MEDICATIONHXGROUP_STARTDATE:
                    item = "StartDate";
                    break;
                case MEDICATIONHXGROUP_CATEGORY:
                    item = "CATEGORY";
                    break;
                case MEDICATIONHXGROUP_HIGHRISK:
                    item = "HighRisk";
                    break;
            }
            // Empty means the Guid matched nothing; the Contains check keeps each level to one
            // appearance.
            if (item != "" && !mSortByPref.Contains(item))
                mSortByPref.Add(item);

            item = "";
            switch (criteria.SortGroup1.ToString().ToLower())
            {
                case MEDICATIONHXGROUP_ACTIVE:
                    item = "Active";
                    break;
                case MEDICATIONHXGROUP_CLASS:
                    item = "Class";
                    break;
                case MEDICATIONHXGROUP_DIAGNOSIS:
                    item = "Diagnosis";
                    break;
                case MEDICATIONHXGROUP_MAINTENANCE:
                    item = "Maintenance";
                    break;
                case MEDICATIONHXGROUP_NAME:
                    item = "Name";
                    break;
                case MEDICATIONHXGROUP_STARTDATE:
                    item = "StartDate";
                    break;
                case MEDICATIONHXGROUP_CATEGORY:
                    item = "CATEGORY";
                    break;
                case MEDICATIONHXGROUP_HIGHRISK:
                    item = "HighRisk";
                    break;
            }
            if (item != "" && !mSortByPref.Contains(item))
                mSortByPref.Add(item);

            item = "";
            switch (criteria.SortGroup2.ToString().ToLower())
            {
                case MEDICATIONHXGROUP_ACTIVE:
                    item = "Active";
                    break;
                case MEDICATIONHXGROUP_CLASS:
                    item = "Class";
                    break;
                case MEDICATIONHXGROUP_DIAGNOSIS:
                    item = "Diagnosis";
                    break;
                case MEDICATIONHXGROUP_MAINTENANCE:
                    item = "Maintenance";
                    break;
                case MEDICATIONHXGROUP_NAME:
                    item = "Name";
                    break;
                case MEDICATIONHXGROUP_STARTDATE:
                    item = "StartDate";
                    break;
                case MEDICATIONHXGROUP_CATEGORY:
                    item = "CATEGORY";
                    break;
                case MEDICATIONHXGROUP_HIGHRISK:
                    item = "HighRisk";
                    break;
            }
            if (item != "" && !mSortByPref.Contains(item))
                mSortByPref.Add(item);

            /* assign filter order */
            switch (criteria.FilterActive.ToString().ToLower())
            {
                case MEDICATIONHXACTIVEFILTER_ALL:
                    ShowActive = true;
                    ShowInActive = true;
                    break;
                case MEDICATIONHXACTIVEFILTER_ACTIVE:
                    ShowActive = true;
                    ShowInActive = false;
                    break;
                case MEDICATIONHXACTIVEFILTER_INACTIVE:
                    ShowActive = false;
                    ShowInActive = true;
                    break;
            }
            switch (criteria.FilterMaintenance.ToString().ToLower())
            {
                case MEDICATIONHXMAINTENANCEFILTER_ALL:
                    ShowMaintenance = true;
                    ShowNonMaintenance = true;
                    break;
                case MEDICATIONHXMAINTENANCEFILTER_MAINTENANCE:
                    ShowMaintenance = true;
                    ShowNonMaintenance = false;
                    break;
                case MEDICATIONHXMAINTENANCEFILTER_NONMAINTENANCE:
                    ShowMaintenance = false;
                    ShowNonMaintenance = true;
                    break;                    
            }

            // Group labels are printed only with more than one level; a single chosen level and
            // the Active fallback both turn them off.
            if (mSortByPref.Count == 0)
            {
                PrintGroupLabels = false;
                mSortByPref.Add("Active");
            }
            else
            {
                if (mSortByPref.Count == 1)
                    PrintGroupLabels = false;
                else
                    PrintGroupLabels = true;
            }
            
        }

        /// <summary>
        /// Does work only when Class is a grouping level, and must run before Add because BuildTag
        /// reads class names through FindDrugClass. Collects the distinct class ids of the
        /// medications' SIGs and loads them in one query.
        /// </summary>
        public void PreLoadDrugClass(IEntityObjectList<RelPatientMedication> mobjPatientMedicationList)
        {
            if (!mSortByPref.Contains("Class"))
                return; // don't even do this unless we need it

            List<int> classList = new List<int>();

            foreach (RelPatientMedication medication in mobjPatientMedicationList)
            {
                // Only the first SIG detail is checked; DB-null class ids are skipped and repeats
                // are kept out of classList.
                SIGDetail sigDetail = medication.MedicationSIG.FirstSIGDetail;
                if (   sigDetail != null 
                    && sigDetail.MedicationSIG != null
                    && !sigDetail.MedicationSIG.IsDBNullValue("FDB_CLASSID")
                    && !classList.Contains(sigDetail.MedicationSIG.FDB_CLASSID))
                {
                    classList.Add(sigDetail.MedicationSIG.FDB_CLASSID);
                }
            }
            if (classList.Count == 0)
                return; // don't even do this unless we need it
            
            // The sorted ids are joined into a filter such as 'ClassID=3 or ClassID=7 or
            // ClassID=12', which is passed to the factory's Find.
            classList.Sort();
            StringBuilder sb = new StringBuilder();

            foreach (int c in classList)
            {
                if (sb.Length > 0)
                    sb.Append(" or ");
                sb.Append("ClassID=" + c.ToString());
            }

            // The list has at least one entry here because classList is non-empty; its first
            // medication supplies the context for the factory.
            ViewFindDrugClassFactory factory = new ViewFindDrugClassFactory(mobjPatientMedicationList[0].Context);
            _viewFindDrugClassList = factory.Find(sb.ToString());
        }
        public void UnloadDrugClass()
        {
            _viewFindDrugClassList = null;
        }
        /// <summary>
        /// Linear search over the cached rows; returns null when nothing is loaded or the id is
        /// absent, and BuildTag then writes 'Class n/a' or 'zzz'.
        /// </summary>
        private ViewFindDrugClass FindDrugClass(int ClassID)
        {
            if (_viewFindDrugClassList == null)
                return null;

            foreach (ViewFindDrugClass v in _viewFindDrugClassList)
            {
                if (v.ClassID == ClassID)
                    return v;
            }
            return null;
        }

        /// <summary>
        /// Not forced into the active list, and filed under its own details.
        /// </summary>
        public void Add(RelPatientMedication item)
        {
            Add(item, false);
        }

        public void Add(RelPatientMedication item, bool addToActiveList)
        {
            Add(item, addToActiveList, null);
        }
        /// <summary>
        /// When parent is given, it decides filtering and the group path, while item is what gets
        /// stored; item's own details still form the second half of the sort tag.
        /// </summary>
        public void Add(RelPatientMedication item, bool addToActiveList, RelPatientMedication parent)
        {
            if (parent == null)
                parent = item;

            // A medication rejected by the Show flags is dropped without error.
            if (!FilterMedication(parent, addToActiveList))
                return;

            // With Diagnosis grouping, a medication linked to N diagnoses is filed N times, once
            // per diagnosis index; otherwise it is filed once.
            int diagnosisMax = CalcDiagnosisMax(parent);

            for (int diagnosisIndex = 0; diagnosisIndex < diagnosisMax; diagnosisIndex++)
            {
                // pathTag is the display text that names the group; sortTag orders the groups and
                // joins the parent's group-level key and the item's own key with a '|'.
                string pathTag = BuildTag(false, false, parent, addToActiveList, diagnosisIndex);
                string sortTag = BuildTag(false, true, parent, addToActiveList, diagnosisIndex) + "|" + BuildTag(true, false, item, addToActiveList, diagnosisIndex);

                PatientMedicationHxSortGroup g = null;
                // Groups are looked up by pathTag alone, so a group keeps the sortTag it was
                // created with.
                if (drugGroupDictionary.ContainsKey(pathTag))
                {
                    g = (PatientMedicationHxSortGroup)drugGroupDictionary[pathTag];
                }
                else
                {
                    g = new PatientMedicationHxSortGroup(pathTag, sortTag, addToActiveList);
                    drugGroup.Add(g);
                    drugGroupDictionary.Add(pathTag, g);
                }

                g.patientMedicationList.Add(item);
                // List.Sort with g as the IComparer; re-sorting on every insertion keeps drugGroup
                // ordered after each Add.
                drugGroup.Sort(g);
            }
        }

        /// <summary>
        /// Applies the active and maintenance Show flags and returns true to keep. With ShowActive
        /// off, a deleted drug is kept at once, skipping the maintenance checks, and an active drug
        /// is dropped. With ShowInActive off, a deleted drug is dropped, and an inactive one
        /// survives only if it has a SIG detail and addToActiveList is set.
        /// </summary>
        private bool FilterMedication(RelPatientMedication item, bool addToActiveList)
        {
            SIGDetail sigDetail = item.MedicationSIG.FirstSIGDetail;


            /* active filter */
            if (!ShowActive)
            {
                if (item.IsDeletedDrug())
                    return true;
                if (item.IsActiveDrug(mVisitDate))
                    return false;
            }
            if (!ShowInActive)
            {
                if (item.IsDeletedDrug())
                    return false;
                else if (!item.IsActiveDrug(mVisitDate))
                {
                    if (sigDetail == null)
                        return false;
                    if (!addToActiveList)
                        return false;
                }
            }

            /* maintenance filter */
            if (!ShowMaintenance)
            {
                if (item.IsMaintenanceDrug())
                    return false;
            }
            // Hiding non-maintenance drugs also hides any medication without a SIG detail.
            if (!ShowNonMaintenance)
            {
                if (sigDetail == null)
                    return false;
                if (!item.IsMaintenanceDrug())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns how many copies Add files: the number of linked diagnoses when Diagnosis
        /// grouping is on and at least one exists, else 1. Example: Diagnosis grouping with two
        /// linked diagnoses gives 2.
        /// </summary>
        private int CalcDiagnosisMax(RelPatientMedication item)
        {
            int diagnosisMax = 1;
            if (mSortByPref.Contains("Diagnosis"))
            {
                if (item.MedicationSIG != null
                        && item.MedicationSIG.RelMedicationDiagnosisMedicationSIG.Count > 0)
                    diagnosisMax = item.MedicationSIG.RelMedicationDiagnosisMedicationSIG.Count;
            }
            return diagnosisMax;
        }

        /// <summary>
        /// Builds one segment per grouping keyword, each ended by ' |'. With both flags false the
        /// text is for display, e.g. 'Active |Start Date n/a |'. isSortTag replaces the 'n/a'
        /// labels with 'zzz', and StartDate switches to a numeric key when either flag is set.
        /// Returns null when the SIG is missing.
        /// </summary>
        private string BuildTag(bool isSortTag, bool isSortGroup, RelPatientMedication item, bool addToActiveList, int diagnosisIndex)
        {
            StringBuilder conString = new StringBuilder();

            if (item.MedicationSIG == null)
                return null;
            SIGDetail sigDetail = item.MedicationSIG.FirstSIGDetail;

            /* gather sorting information */
            foreach (string sortOption in mSortByPref)
            {
                switch (sortOption)
                {
                    // Counts as Active when not deleted and either active at the visit date or
                    // forced into the active list while actives are shown; this keyword reads the
                    // same in every tag mode.
                    case "Active": /* normally this would include Overdose check, but if grouped, need all inactives together */
                        conString.Append((!item.IsDeletedDrug() && (item.IsActiveDrug(mVisitDate) || (addToActiveList && ShowActive)))
                                    ? "Active"
                                    : "Inactive");
                        break;
                    case "Maintenance":
                        if (sigDetail != null)
                            conString.Append(item.IsMaintenanceDrug()
                                    ? "Maintenance"
                                    : "Non-Maintenance");
                        else
                            conString.Append((isSortTag ? "zzz" : "Maintenance n/a"));
                        break;
                    case "Name":
                        if (item != null
                            && !string.IsNullOrEmpty(item.MedicationSIG.DrugName)
                            && item.MedicationSIG.DrugName.Trim() != "")
                        {
                            conString.Append(item.MedicationSIG.DrugName);
                            // The drug name is followed by whatever AppendMedIDToGroup derives
                            // from the medication id; with no usable name, FullTextSIG stands in.
                            conString.Append(PatientMedicationHxSortItem.AppendMedIDToGroup(item.MedicationSIG.FDB_MEDID));
                        }
                        else if (item.MedicationSIG != null
                                 && !string.IsNullOrEmpty(item.MedicationSIG.FullTextSIG))
                        {
                            conString.Append(item.MedicationSIG.FullTextSIG);                            
                        }
                        else
                            conString.Append((isSortTag ? "zzz" : "Name n/a"));
                        break;
                    case "StartDate":
                        DateTime? startDate = null;
                        // The SIG's overall start date takes priority over the first detail's item
                        // start date; both may be absent.
                        if (!item.MedicationSIG.IsDBNullValue("OverallStartDate"))
                            startDate = item.MedicationSIG.OverallStartDate;
                        else if (sigDetail != null && !sigDetail.IsDBNullValue("ItemStartDate"))
                            startDate = sigDetail.ItemStartDate;
                        if (!isSortTag && !isSortGroup)
                            if (startDate != null)
                                conString.Append(startDate.Value.ToShortDateString());
                            else
                                conString.Append("Start Date n/a");
                        else
                            conString.Append((DateTime.MaxValue
                                            - (startDate != null
                                                ? startDate.Value
                                                : DateTime.MinValue)).Ticks.ToString("00000000000000000000000000#"));
                        break;
                    case "Class":
                        if (item.MedicationSIG != null && !item.MedicationSIG.IsDBNullValue("FDB_CLASSID"))
                        {
                            ViewFindDrugClass drugClass = FindDrugClass(item.MedicationSIG.FDB_CLASSID);
                            // '|' becomes '~' so a class name can't add a segment boundary to a
                            // tag that getPaths splits on '|'.
                            if (drugClass != null)
                                conString.Append(drugClass.Name.Replace("|", "~"));
                            else
                                conString.Append((isSortTag ? "zzz" : "Class n/a"));
                        }
                        else
                            conString.Append((isSortTag ? "zzz" : "Class n/a"));
                        break;
                    case "Diagnosis":
                        // diagnosisIndex picks which linked diagnosis this copy is filed under;
                        // the sort key uses the code description and the display uses the full
                        // description.
                        if (sigDetail != null
                            && sigDetail.MedicationSIG != null
                            && sigDetail.MedicationSIG.RelMedicationDiagnosisMedicationSIG.Count > diagnosisIndex
                            && sigDetail.MedicationSIG.RelMedicationDiagnosisMedicationSIG[diagnosisIndex].Diagnosis != null)
                        {
                            if (isSortTag)
                            {
                                if (!string.IsNullOrEmpty(
                                            sigDetail.MedicationSIG.RelMedicationDiagnosisMedicationSIG[diagnosisIndex].Diagnosis.CodeDescription))
                                    conString.Append(sigDetail.MedicationSIG.RelMedicationDiagnosisMedicationSIG[diagnosisIndex].Diagnosis.CodeDescription.Replace("|", "~"));
                                else
                                    conString.Append("zzz");
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(
                                            sigDetail.MedicationSIG.RelMedicationDiagnosisMedicationSIG[diagnosisIndex].Diagnosis.FullDescription))
                                    conString.Append(sigDetail.MedicationSIG.RelMedicationDiagnosisMedicationSIG[diagnosisIndex].Diagnosis.FullDescription);
                                else
                                    conString.Append("Diagnosis n/a");
                            }
                        }
                        else
                            conString.Append((isSortTag ? "zzz" : "Diagnosis n/a"));
                        break;
                    case "CATEGORY":
                        // Category adds text only for a set, active category that has a name;
                        // otherwise the segment is empty in every tag mode but is still
                        // terminated.
                        if (item != null && item.MedicationSIG != null && item.MedicationSIG.MedicationCategoryUid != System.Guid.Empty
                            && !(item.MedicationSIG.MedicationCategory.Inactive)
                            && !(item.MedicationSIG.MedicationCategory.IsDBNullValue("Name")))
                        {
                           
                            conString.Append(item.MedicationSIG.MedicationCategory.Name);
                        }
                        break;
                    case "HighRisk":
                        if (sigDetail != null)
                            conString.Append(item.MedicationSIG.IsHighRiskDrug
                                    ? "High Risk"
                                    : "Other Meds");
                        else
                            conString.Append((isSortTag ? "zzz" : "High Risk n/a"));
                        break;
                }
                // Every segment gets the terminator, empty ones included, so segment positions
                // line up across medications.
                conString.Append(" |");
            }

            return conString.ToString();
        }

        /// <summary>
        /// True when Active is the last grouping level, which includes the fallback where it is the
        /// only level.
        /// </summary>
        public bool ActiveIsBottom()
        {
            return (mSortByPref[mSortByPref.Count - 1] == "Active");
        }
        /// <summary>
        /// Returns the heading rows to print before group, given the previous group's path. The
        /// first loop skips leading segments shared with prevPath and counts them as depth. The
        /// second adds a row for each remaining segment, with its cumulative path and depth, and
        /// the deepest row is then dropped. Example: levels Active, Name, prevPath '' and path
        /// 'Active |X |' give rows 'Active ' at depth 0 and 'X ' at depth 1; stripping leaves only
        /// 'Active '.
        /// </summary>
        public List<PatientMedicationHxSortItem> getPaths(PatientMedicationHxSortGroup group, string prevPath)
        {
            List<PatientMedicationHxSortItem> result = new List<PatientMedicationHxSortItem>();
            int index = 0;
            string path = group.path;
            string partialPath = "";
            string[] splitArray = prevPath.Split('|');

            foreach (string strPathArray in splitArray)
            {

                // Stops at the first segment where prevPath differs from group's path, or at the
                // empty piece that ends prevPath.
                if (strPathArray == "" || strPathArray != path.Substring(0, path.IndexOf("|")))
                    break;

                /* avoid adding too many */
                if (index >= MAX_MEDICATION_HX_GROUPS)
                    return stripLastGroup(result);  // return early

                index++;
                partialPath = partialPath + strPathArray + "|";
                path = path.Substring(path.IndexOf("|") + 1);
            }

            splitArray = path.Split('|');
            foreach (string strPathArray in splitArray)
            {
                // Splitting a ' |'-terminated path ends with an empty piece, which stops the loop.
                if (strPathArray == "")
                    break;

                /* avoid adding too many */
                if (index >= MAX_MEDICATION_HX_GROUPS)
                    return stripLastGroup(result);  // return early
                
                partialPath = partialPath + strPathArray + "|";
                result.Add(new PatientMedicationHxSortItem(partialPath, strPathArray, index++));
            }

            return stripLastGroup(result);
        }
        /// <summary>
        /// Drops the deepest collected row; an empty list is returned unchanged.
        /// </summary>
        private List<PatientMedicationHxSortItem> stripLastGroup(List<PatientMedicationHxSortItem> returnGroups)
        {
            if (returnGroups.Count > 0)
                returnGroups.RemoveAt(returnGroups.Count - 1);
            return returnGroups;
        }
    }
}
