using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.ProblemDiagnosis;
using Neo.Core.Qualifiers;
using cyviRix.Prm.BusinessObject.Interfaces;
using System.Collections;
using cyviRix.Framework.Exceptions;

namespace FrameworkBO.Util.ProblemDiagnosis
{
	public class SortProblemDiagnosisUtility
	{
       /// <summary>
        /// The idea is that if a provider enters item multiple times they only want to see it once in medical history.
        /// If there are 3 items entities that have the same Disease Uid or the same name like "Dry Eye", only return the most
        /// recent one. This function assumes that list is sorted by RecordDateTime recent to non-recent.
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private IEntityObjectList<PatientProblem> RemoveHistory(IEntityObjectList<PatientProblem> list)
        {
            IEntityObjectList<PatientProblem> retval = ObjectContext.EntityMapFactory.CreateEntityList<PatientProblem>();
            IEntityObjectList<PatientProblem> matchList = ObjectContext.EntityMapFactory.CreateEntityList<PatientProblem>();

            // IsProcessed is shared state on the entities. It must be cleared first, or flags left
            // over from an earlier call would hide items. Items that are neither PatientProblem
            // nor PatientDXHistory are never added to the result.
            foreach (IProblemDiagnosisHistory item in list)
                item.IsProcessed = false;

            foreach (IProblemDiagnosisHistory item in list)
            {
                PatientProblem problemItem = item as PatientProblem;
                if (problemItem != null) // History is still processed using PatientProblem objects
                {
                    if (!problemItem.IsProcessed)
                    {
                        problemItem.IsProcessed = true;
                        matchList.Add(problemItem);

                        foreach (IProblemDiagnosisHistory searchItem in list)
                        {
                            PatientProblem searchProblemItem = searchItem as PatientProblem;
                            // The helper rejects null, so non-PatientProblem entries in the list
                            // are skipped here. Matching is by DiseaseUid when pp1 has one,
                            // otherwise by case-insensitive name. problemItem is already marked
                            // processed, so it does not match itself.
                            if (IsUnprocessedPatientProblemMatch(problemItem, searchProblemItem)) // Match primarily based on DiseaseUid but also name
                            {
                                searchProblemItem.IsProcessed = true;
                                matchList.Add(searchItem);
                            }
                        }

                        // only add the most recent one into return list since they all match
                        if (matchList.Count > 0)
                        {
                            // The group is re-sorted by record date, so index 0 is the one kept.
                            // The caller's ordering assumption only matters for which item seeds
                            // the group.
                            matchList.Sort(new ProblemDiagnosisRecordDateComparer());
                            retval.Add(matchList[0]);
                            matchList.Clear();
                        }
                    }
                }
            }

            // PatientDXHistory items are also PatientProblem-typed, because they are added to a
            // PatientProblem list. However, they are deduplicated only by code values in the
            // passes below.
            IEntityObjectList<PatientDXHistory> dxList = ObjectContext.EntityMapFactory.CreateEntityList<PatientDXHistory>();
            IEntityObjectList<PatientDXHistory> dxMatchList = ObjectContext.EntityMapFactory.CreateEntityList<PatientDXHistory>();

            // Only rebuild a special list of just PatientDXHistory objects since they don't have the name of the problem (just the code - but code can only be mapped to a name at the facility instance)
            // so, the process of removing duplicates should be done 100% with the code values
            // Note that a PatientProblem object from a Dx history item will have the DiseaseCode setand Code9, but not the DiseaseUid or the name.  So comparision just for a diagnosis
            // Comparision between code objects and diagnosis objects should always be done just with the code values.
            foreach (IProblemDiagnosisHistory item in list)
            {
                PatientDXHistory code = item as PatientDXHistory;
                if (code != null) 
                {
                    dxList.Add(code);
                }
            }
            // One issue with the approach here is, since we should be comparing Code09 and Code101 as a pair,- that would not be the way they appear in the dxList collection
            // which just has singular Dx objects.

            // NOTE: We are doing this twice, once for the PatientProblem which may have DiseaseUid filled in,
            // then again for the ones that just have DiseaseCode set which were created from the dxHistory items
            // Although it is duplicated code, I made the conscious decision to do it this way because the one where we
            // match on DiseaseUid is easier to setup. The one where we just have the diseasecode to match on is more involved.

            // group up on disease code from dx history
            dxList.Sort(new GroupDiagnosisCodeComparer());

            foreach (PatientDXHistory item in dxList)
            {
                // First pass: Code9-only diagnosis items. Each one seeds a group that also pulls
                // in one Code10 partner. icdVersion locks onto the first Code10 met, so a later
                // Code9 row with a different Code10 is left for the second pass. Passes must run
                // in this order, because each pass only looks at items not yet processed.
                if (!item.IsProcessed && !string.IsNullOrEmpty(item.Code9) && string.IsNullOrEmpty(item.Code10)) // diagnosis items
                {
                    item.IsProcessed = true;
                    dxMatchList.Add(item);

                    string icdVersion = null;
                    // found a unique set of code values. now search the remaining list for all the ones that match
                    foreach (PatientDXHistory searchItem in dxList)
                    {
                        if (!searchItem.IsProcessed && item.Code9 == searchItem.Code9)
                        {
                            // icdVersion starts null, so the first matching row sets it, whether
                            // or not it has a Code10. After that, only rows with that same Code10
                            // join the group. For example, with Code9 "A" and rows (A,-), (A,X),
                            // (A,Y): (A,X) joins and (A,Y) stays unprocessed.
                            if (string.IsNullOrEmpty(icdVersion) || icdVersion == searchItem.Code10)
                            {
                                icdVersion = searchItem.Code10;
                                searchItem.IsProcessed = true;
                                dxMatchList.Add(searchItem);
                            }
                        }
                    }

                    // only add the most recent one into return list since they all match
                    if (dxMatchList.Count > 0)
                    {
                        dxMatchList.Sort(new ProblemDiagnosisRecordDateComparer());
                        retval.Add(dxMatchList[0]);
                        dxMatchList.Clear();
                    }
                }
            }

            foreach (PatientDXHistory item in dxList)
            {
                // Second pass: pairs where both codes are set and were not absorbed above. A group
                // is an exact Code9 and Code10 match.
                if (!item.IsProcessed && !string.IsNullOrEmpty(item.Code9) && !string.IsNullOrEmpty(item.Code10)) // codes items
                {
                    item.IsProcessed = true;
                    dxMatchList.Add(item);

                    // found a unique set of code values. now search the remaining list for all the ones that match
                    foreach (PatientDXHistory searchItem in dxList)
                    {
                        if (!searchItem.IsProcessed && item.Code9 == searchItem.Code9 && item.Code10 == searchItem.Code10)
                        {
                            searchItem.IsProcessed = true;
                            dxMatchList.Add(searchItem);
                        }
                    }

                    // only add the most recent one into return list since they all match
                    if (dxMatchList.Count > 0)
                    {
                        dxMatchList.Sort(new ProblemDiagnosisRecordDateComparer());
                        retval.Add(dxMatchList[0]);
                        dxMatchList.Clear();
                    }
                }


            }

            // at this point only code10-only entries are remaining 
            foreach (PatientDXHistory item in dxList)
            {
                // Third pass: Code10-only items. The inner match also requires an empty Code9, so
                // Code10-only rows never merge with paired rows.
                if (!item.IsProcessed && string.IsNullOrEmpty(item.Code9) && !string.IsNullOrEmpty(item.Code10))// code10-only entry types
                {
                   item.IsProcessed = true;
                    dxMatchList.Add(item);

                   // found a unique set of code values. now search the remaining list for all the ones that match
                    foreach (PatientDXHistory searchItem in dxList)
                    {
                        if (!searchItem.IsProcessed && string.IsNullOrEmpty(searchItem.Code9) && item.Code10 == searchItem.Code10)
                        {
                            searchItem.IsProcessed = true;
                            dxMatchList.Add(searchItem);
                        }
                    }

                    // only add the most recent one into return list since they all match
                    if (dxMatchList.Count > 0)
                    {
                        dxMatchList.Sort(new ProblemDiagnosisRecordDateComparer());
                        retval.Add(dxMatchList[0]);
                        dxMatchList.Clear();
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// pp1 is assumed non-null. An empty DiseaseUid or an empty name never counts as a match on
        /// that field.
        /// </summary>
        private bool IsUnprocessedPatientProblemMatch(PatientProblem pp1, PatientProblem pp2)
        {
            if (pp2 == null || pp2.IsProcessed)
                return false;

            if (pp1.DiseaseUid != Guid.Empty && pp1.DiseaseUid == pp2.DiseaseUid)
                return true;

            return !string.IsNullOrEmpty(pp1.Name) && pp1.Name.Equals(pp2.Name, StringComparison.OrdinalIgnoreCase);
           
        }

        /// <summary>
        /// The qualifier always filters by patient. ActiveDate is limited to asOfDate only when
        /// asOfDate has a value. With restricted visits, a row passes if its VisitUid differs from
        /// every restricted uid, or if it has no visit (Guid.Empty).
        /// </summary>
        private DynamicQualifier CreateBasicQualifier(List<Guid> restrictedVisitUids, Guid patientUid,
            NeoDate asOfDate)
        {
            DynamicQualifier qual = new DynamicQualifier();
            qual.AppendCondition("PatientUid", DynamicQualifier.ComparisonType.Equals, patientUid);

            if (asOfDate.HasValue)
                qual.AppendCondition("ActiveDate", DynamicQualifier.ComparisonType.LessThanEquals, asOfDate);

            if (restrictedVisitUids != null && restrictedVisitUids.Count > 0)
            {
                qual.BeginGroupCondition(DynamicQualifier.ConjunctorType.OR);

                qual.BeginGroupCondition(DynamicQualifier.ConjunctorType.AND);
                for (int i = 0; i < restrictedVisitUids.Count; i++)
                {
                    qual.AppendCondition("VisitUid", DynamicQualifier.ComparisonType.NotEquals, restrictedVisitUids[i]);
                }
                qual.EndGroupCondition();

                qual.AppendCondition("VisitUid", DynamicQualifier.ComparisonType.Equals, Guid.Empty);

                qual.EndGroupCondition();
            }
            return qual;
        }

        /// <summary>
        /// Returns null for any mode not handled below. In ReturnEverything, diagnoses are appended
        /// to the problem list fetched just before, so the problem fetch must run first.
        /// </summary>
        public IEntityObjectList<PatientProblem> GetHistoryList(List<Guid> restrictedVisitUids, MedicalHistoryModeType medicalHistoryMode, Guid patientUid, HistoryItemQualifier historyItemQualifier, NeoDate asOfDate, ObjectContext objectContext)
        {
            IEntityObjectList<PatientProblem> fullList = null;

            if (medicalHistoryMode == MedicalHistoryModeType.ReturnEverything ||
                medicalHistoryMode == MedicalHistoryModeType.ReturnPatientProblemsOnly)
            {
                FetchSpecification fetchSpec = new FetchSpecification(typeof(PatientProblem));
                fetchSpec.Qualifier = this.CreateBasicQualifier(restrictedVisitUids, patientUid, asOfDate).Qualifer;
                fullList = (IEntityObjectList<PatientProblem>)objectContext.GetLocalObjects(fetchSpec);
            }

            if (medicalHistoryMode == MedicalHistoryModeType.ReturnDiagnosesOnly ||
                medicalHistoryMode == MedicalHistoryModeType.ReturnEverything)
            {
                FetchSpecification fetchSpec = new FetchSpecification(typeof(PatientDXHistory));
                fetchSpec.Qualifier = this.CreateBasicQualifier(restrictedVisitUids, patientUid, asOfDate).Qualifer;

                if (medicalHistoryMode == MedicalHistoryModeType.ReturnEverything)
                {
                    IEntityObjectList<PatientDXHistory> dxs = (IEntityObjectList<PatientDXHistory>)objectContext.GetLocalObjects(fetchSpec);
                    foreach (PatientDXHistory item in dxs)
                        fullList.Add(item);
                }
                else
                {
                    // In diagnoses-only mode, the fetched PatientDXHistory list is cast straight
                    // to a PatientProblem list.
                    fullList = (IEntityObjectList<PatientProblem>)objectContext.GetLocalObjects(fetchSpec);
                }
            }

            // Detail modes need historyItemQualifier: a DiseaseUid for problems, and code values
            // for diagnoses.
            if (medicalHistoryMode == MedicalHistoryModeType.ProblemDetail)    // This will reduce server side processing if in  ProblemDetail Mode
            {
                if (historyItemQualifier == null)
                {
                    throw new DeveloperException("HistoryItemQualifier required for Problem Detail");
                }

                FetchSpecification fetchSpec = new FetchSpecification(typeof(PatientProblem));
                DynamicQualifier qual = this.CreateBasicQualifier(restrictedVisitUids, patientUid, asOfDate);
                qual.AppendCondition("DiseaseUid", DynamicQualifier.ComparisonType.Equals, historyItemQualifier.HistoryItemUid);
                fetchSpec.Qualifier = qual.Qualifer;

                fullList = (IEntityObjectList<PatientProblem>)objectContext.GetLocalObjects(fetchSpec);
            }

            if (medicalHistoryMode == MedicalHistoryModeType.DiagnosisDetail)    // This will reduce server side processing if in DiagnosisDetail Mode
            {
                if (historyItemQualifier == null)
                {
                    throw new DeveloperException("HistoryItemQualifier required for Diagnosis Detail");
                }

                FetchSpecification fetchSpec = new FetchSpecification(typeof(PatientDXHistory));

                DynamicQualifier qual = this.CreateBasicQualifier(restrictedVisitUids, patientUid, asOfDate);
                // This matches Code9 exactly, and Code10 either null or equal to the qualifier's
                // Code10. That keeps Code9-only rows together with their paired rows.
                qual.AppendCondition("Code9", DynamicQualifier.ComparisonType.Equals, historyItemQualifier.Code9);
                qual.BeginGroupCondition(DynamicQualifier.ConjunctorType.AND);

                qual.BeginGroupCondition(DynamicQualifier.ConjunctorType.OR);
                qual.AppendCondition("Code10", DynamicQualifier.ComparisonType.Equals, null);
                qual.AppendCondition("Code10", DynamicQualifier.ComparisonType.Equals, historyItemQualifier.Code10);
                qual.EndGroupCondition();

                qual.EndGroupCondition();

                fetchSpec.Qualifier = qual.Qualifer;

                fullList = (IEntityObjectList<PatientProblem>)objectContext.GetLocalObjects(fetchSpec);
            }

            return fullList;
        }

        /// <summary>
        /// A null filterCriteria is replaced with defaults. The steps are: fetch, collapse repeats,
        /// apply filters in list order, then sort. The delete and duplicate tracking below depends
        /// on the order left by RemoveHistory, not on the final sort.
        /// </summary>
        public IEntityObjectList<PatientProblem> FilteredSortedList(List<Guid> restrictedVisitUids, PatientMedicalHxFilterCriteria filterCriteria,
            Guid patientUid, NeoDate asOfDate, ObjectContext objectContext)
        {
            if (filterCriteria == null)
            {
                filterCriteria = new PatientMedicalHxFilterCriteria();
            }

            IEntityObjectList<PatientProblem> fullList = GetHistoryList(restrictedVisitUids, filterCriteria.MedicalHistoryMode, patientUid, null, asOfDate, objectContext);

            fullList = RemoveHistory(fullList);

            IEntityObjectList<PatientProblem> filteredSortedList = ObjectContext.EntityMapFactory.CreateEntityList<PatientProblem>();

            Guid lastProblemItemUid = Guid.Empty;
            Guid deletedProblemItemUid = Guid.Empty;
            string lastProblemName = string.Empty;
            string deletedProblemName = string.Empty;
            DateTime deletedProblemHxDate = DateTime.MinValue;
            string lastDxCode09 = null;
            string lastDxCode10 = null;
            string deletedDxCode09 = null;
            string deletedDxCode10 = null;
            DateTime deletedDxDate = DateTime.MinValue;

            foreach (IProblemDiagnosisHistory problemDiagnosisHistory in fullList)
            {
                if (filterCriteria.ShowOnlyActive)
                {
                    // A problem status is only consulted when ProblemStatusUid is set. An empty
                    // uid is treated as active.
                    if (problemDiagnosisHistory.ProblemStatusUid != Guid.Empty && !problemDiagnosisHistory.ProblemStatus.ActiveStatus)
                        continue;
                    if (problemDiagnosisHistory.InactiveDate.HasValue || problemDiagnosisHistory.IsDelete)
                        continue;
                }

                PatientDXHistory patientDxHistory = problemDiagnosisHistory as PatientDXHistory;

                if (filterCriteria.DoNotShowDeleted)
                {
                    if (problemDiagnosisHistory.IsPatientProblem)
                    {
                        // Find and turn off the deleted items that haven't been updated unless they are deleted again

                        if (problemDiagnosisHistory.IsDelete)
                        {
                            // we got a winner ... set the last uids otherwise set lastItemUid appropriately
                            // this is setup to ignore things in the order of the collection being passed in. So if its sorted by date the flip everything
                            // ... make sure this entry does not match any of the ones we have already determined should be filtered out on the same delete time
                            if (problemDiagnosisHistory.ItemUid != Guid.Empty && deletedProblemItemUid == Guid.Empty)
                            {
                                deletedProblemHxDate = problemDiagnosisHistory.RecordDateTime;
                                deletedProblemItemUid = problemDiagnosisHistory.ItemUid;
                                deletedProblemName = problemDiagnosisHistory.Name;

                                continue;
                            }
                            else if (string.IsNullOrEmpty(deletedProblemName))
                            {
                                deletedProblemHxDate = problemDiagnosisHistory.RecordDateTime;
                                deletedProblemItemUid = problemDiagnosisHistory.ItemUid;
                                deletedProblemName = problemDiagnosisHistory.Name;

                                continue;
                            }
                        }
                        else
                        {
                            // reset the last possible problem item uids if the entry has a last modified 
                            if (problemDiagnosisHistory.ItemUid == deletedProblemItemUid)
                            {
                                // A non-deleted entry for the tracked item, recorded at or before
                                // the deletion, is hidden. A newer one clears the tracking and is
                                // shown.
                                if (problemDiagnosisHistory.RecordDateTime <= deletedProblemHxDate)
                                {
                                    // next item we will be getting will also have same history date as original one (its the original object that we need to skip over)
                                    continue;
                                }

                                deletedProblemItemUid = Guid.Empty;
                                deletedProblemName = string.Empty;
                                deletedProblemHxDate = DateTime.MinValue;
                            }
                        }
                    }
                    else
                    {
                        // The same rule applies to diagnoses, keyed by the Code9/Code10 pair
                        // instead of ItemUid. Tracking starts only when no deletion is pending,
                        // with both codes still null.
                        if ((problemDiagnosisHistory.IsDelete)
                            && (deletedDxCode09 == null)
                            && (deletedDxCode10 == null))
                        {
                            deletedDxDate = problemDiagnosisHistory.RecordDateTime;
                            deletedDxCode09 = patientDxHistory.Code9;
                            deletedDxCode10 = patientDxHistory.Code10;

                            continue;
                        }
                        else if (deletedDxCode09 == patientDxHistory.Code9 &&
                                 deletedDxCode10 == patientDxHistory.Code10)
                        {
                            // An entry with the same codes, recorded at or before the deletion
                            // time, is hidden. A later entry ends the tracking.
                            if (problemDiagnosisHistory.RecordDateTime <= deletedDxDate)
                            {
                                continue;
                            }

                            deletedDxCode09 = null;
                            deletedDxCode10 = null;
                            deletedDxDate = DateTime.MinValue;
                        }
                    }
                }

                //bypass if the mode is problem only and this a diagnosis
                if (filterCriteria.MedicalHistoryMode == MedicalHistoryModeType.ReturnPatientProblemsOnly && !problemDiagnosisHistory.IsPatientProblem)
                    continue;

                //bypass if the mode is Diagnosis only and this is a problem
                if (filterCriteria.MedicalHistoryMode == MedicalHistoryModeType.ReturnDiagnosesOnly && problemDiagnosisHistory.IsPatientProblem)
                    continue;

                // Don't bother showing duplicate entries multiple times
                if (problemDiagnosisHistory.IsPatientProblem)
                {
                    // Switching between problems and diagnoses resets the other kind's "last seen"
                    // values. Duplicates are therefore only suppressed when they are adjacent and
                    // of the same kind.
                    lastDxCode09 = null;
                    lastDxCode10 = null;
                    if (problemDiagnosisHistory.ItemUid != Guid.Empty && lastProblemItemUid != problemDiagnosisHistory.ItemUid)
                    {
                        lastProblemItemUid = problemDiagnosisHistory.ItemUid;
                        lastProblemName = problemDiagnosisHistory.Name;
                        filteredSortedList.Add(problemDiagnosisHistory);
                    }
                    else
                    {
                        // This is reached for an empty ItemUid or a repeat of the last ItemUid.
                        // The entry is kept only if its name differs from the last one,
                        // case-insensitively. A null Name with a non-empty lastProblemName would
                        // throw here.
                        if (string.IsNullOrEmpty(lastProblemName) ||
                            !problemDiagnosisHistory.Name.Equals(lastProblemName, StringComparison.OrdinalIgnoreCase))
                        {
                            lastProblemItemUid = problemDiagnosisHistory.ItemUid;
                            lastProblemName = problemDiagnosisHistory.Name;
                            filteredSortedList.Add(problemDiagnosisHistory);
                        }
                    }
                }
                else
                {
                    lastProblemItemUid = Guid.Empty;
                    // Diagnoses are compared as a Code9/Code10 pair against the previous diagnosis
                    // only.
                    if (lastDxCode09 != patientDxHistory.Code9 ||
                        lastDxCode10 != patientDxHistory.Code10)
                    {
                        lastDxCode09 = patientDxHistory.Code9;
                        lastDxCode10 = patientDxHistory.Code10;
                        filteredSortedList.Add(problemDiagnosisHistory);
                    }
                }

            }

            // The final order comes from SortProblemDiagnosisComparer using filterCriteria.
            // Ordering up to this point only affected filtering.
            filteredSortedList.Sort(new SortProblemDiagnosisComparer(filterCriteria));
            return filteredSortedList;
        }


        /// <summary>
        /// This carries what a detail query needs: HistoryItemUid for a problem, and Code9/Code10
        /// for a diagnosis. Values are fixed at construction.
        /// </summary>
        public class HistoryItemQualifier
        {
            private string _code09;
            private string _code10;
            private string _codeDescription;

            public HistoryItemQualifier(Guid historyItemUid)
                : this(historyItemUid, null, null, null)
            {
            }

            /// <summary>
            /// ItemUid is always copied. Codes and description are filled only when the item is a
            /// PatientDXHistory, and stay null otherwise.
            /// </summary>
            public HistoryItemQualifier(IProblemDiagnosisHistory problemDiagnosisHistory)
                : this(problemDiagnosisHistory.ItemUid, null, null, null)
            {
                if (problemDiagnosisHistory is PatientDXHistory)
                {
                    PatientDXHistory patientDXHistory = (PatientDXHistory)problemDiagnosisHistory;

                    _code09 = patientDXHistory.Code9;
                    _code10 = patientDXHistory.Code10;
                    _codeDescription = patientDXHistory.CodeDescription;
                }
            }

            private Guid _historyItemUid = Guid.Empty;

            public HistoryItemQualifier(Guid historyItemUid, string code09, string code10, string codeDescription)
            {
                _historyItemUid = historyItemUid;
                _code09 = code09;
                _code10 = code10;
                _codeDescription = codeDescription;
            }

            public Guid HistoryItemUid
            {
                get { return _historyItemUid; }
            }

            public string Code9
            {
                get { return _code09; }
            }

            public string Code10
            {
                get { return _code10; }
            }

            public string CodeDescription
            {
                get { return _codeDescription; }
            }
        }
	}


	/// <summary>
    /// This comparer will allow code # 9 and # 10 entries to be sorted by code # 9 first 
    /// so that the items can be easily grouped together and filtered out last common one
    /// </summary>
    public class GroupDiagnosisCodeComparer : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            PatientDXHistory ppx = x as PatientDXHistory;
            PatientDXHistory ppy = y as PatientDXHistory;

            string x1 = string.Empty;
            string y1 = string.Empty;

            DateTime xDate = DateTime.MinValue;
            DateTime yDate = DateTime.MinValue;

            if (!string.IsNullOrEmpty(ppx.Code9))
            {
                // Each code is left-padded to 25 characters so codes of different lengths line up
                // column by column. A missing code becomes 25 zeros, so entries with no Code9 sort
                // ahead of those that have one.
                x1 += ppx.Code9.PadLeft(25, '0');
            }
            else
            {
                x1 += "".PadLeft(25, '0');
            }

            if (!string.IsNullOrEmpty(ppx.Code10))
            {
                x1 += ppx.Code10.PadLeft(25, '0');
            }
            else
            {
                x1 += "".PadLeft(25, '0');
            }

            if (!string.IsNullOrEmpty(ppy.Code9))
            {
                y1 += ppy.Code9.PadLeft(25, '0');
            }
            else
            {
                // This assigns rather than appends, but y1 is still empty at this point, so the
                // result matches the x side.
                y1 = "".PadLeft(25, '0');
            }

            if (!string.IsNullOrEmpty(ppy.Code10))
            {
                y1 += ppy.Code10.PadLeft(25, '0');
            }
            else
            {
                y1 += "".PadLeft(25, '0');
            }

            // When RecordDateTime is unset, LastModifiedDate stands in for it.
            if (ppx.RecordDateTimeNull.HasValue)
            {
                xDate = ppx.RecordDateTime;
            }
            else
            {
                xDate = ppx.LastModifiedDate;
            }

            if (ppy.RecordDateTimeNull.HasValue)
            {
                yDate = ppy.RecordDateTime;
            }
            else
            {
                yDate = ppy.LastModifiedDate;
            }

            // Dates only break ties between equal padded codes. Because x and y both gain a final
            // "1"/"0", the newer record sorts after the older one within a code group. Equal dates
            // also give x a "1", so Compare(a,b) and Compare(b,a) both return positive for equal
            // dates.
            if (xDate >= yDate)
            {
                y1 += "0";
                x1 += "1";
            }
            else
            {
                y1 += "1";
                x1 += "0";
            }

            // string.Compare is culture-sensitive, not ordinal. Ordering of non-digit characters
            // in codes follows the current culture.
            return string.Compare(x1, y1);
        }

        #endregion
    }
}
