/*
 * Loads a patient's procedure records from an object context and reduces them to the newest record
 * per procedure. The constructor stores the patient, history group, visit date, context and
 * restricted visits. It then queries the procedures already loaded in the context, and if none
 * match, it runs the LoadPatientProcedureHistory fetch for the patient. Each query method starts
 * from CreateBasicQualifier, searches only objects already held locally by the context, and
 * collapses duplicates by sorting. PatientProcedureRecordDateComparer, defined alongside, decides
 * which record counts as newest.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Neo.Core;
using Neo.Core.Qualifiers;

using cyviRix.Prm.BusinessObject;
using FrameworkBO.Util.PatientProcedureUtility;

namespace FrameworkBO.Util.PatientProcedureUtility
{
    /// <summary>
    /// Loads patient procedures and reduces them to the most recent records.
    /// </summary>
    public class PatientProcedureLoadUtility
    {
        protected Guid patientUid;
        protected Guid historyGroupUid;
        protected Guid visitUid;
        protected NeoDate visitDate;
        protected ObjectContext objectContext;
        /// <summary>
        /// Visits whose records are excluded by CreateBasicQualifier. Null or empty means no visit
        /// filtering.
        /// </summary>
        protected List<Guid> restrictedVisitUids;

        /// <summary>
        /// Set once the database fetch has been issued.
        /// </summary>
        protected bool triedToLoad;

        public PatientProcedureLoadUtility(Guid patientUid,
                                            Guid historyGroupUid,
                                            Guid visitUid,
                                            NeoDate visitDate,
                                            ObjectContext objectContext,
                                            List<Guid> restrictedVisitUids)
        {
            // Every field must be assigned before the probe below, because CreateBasicQualifier
            // reads the patient, history group and restricted visits.
            this.restrictedVisitUids = restrictedVisitUids;
            this.patientUid = patientUid;
            this.historyGroupUid = historyGroupUid;
            this.visitUid = visitUid;
            this.visitDate = visitDate;
            this.objectContext = objectContext;

            if (!triedToLoad)
            {
                // This searches only local objects, so a context that has not loaded this
                // patient's procedures returns an empty list and triggers the fetch.
                IEntityObjectList<PatientProcedure> list = GetMostRecentList(visitDate, true);
                if (list.Count == 0)
                {
                    triedToLoad = true;
                    this.objectContext.FetchEntityList("LoadPatientProcedureHistory", new object[] { "@PatientUid", patientUid });
                }
            }
        }

        /// <summary>
        /// Keeps one record per procedure. The first pass groups records by non-empty
        /// ProcedureHistoryTermUid, and the second pass groups the remaining records by non-empty
        /// ProcedureUid. Records with both values empty are dropped. For example, with newer B and
        /// older A sharing term T and C having only ProcedureUid P, the list sorts to B, A, C. The
        /// first pass keeps B and marks A processed, and the second pass keeps C. The IsProcessed
        /// flags are written on the entity objects themselves.
        /// </summary>
        private IEntityObjectList<PatientProcedure> RemoveHistoryRecentList(IEntityObjectList<PatientProcedure> list)
        {
            IEntityObjectList<PatientProcedure> newList = Neo.Core.ObjectContext.EntityMapFactory.CreateEntityList<PatientProcedure>();
            IEntityObjectList<PatientProcedure> plist = Neo.Core.ObjectContext.EntityMapFactory.CreateEntityList<PatientProcedure>();

            // clear processed flag
            foreach (cyviRix.Prm.BusinessObject.Interfaces.IPatientProcedure pp in list)
            {
                // Flags can remain from an earlier call on the same objects, so they are reset
                // before grouping.
                pp.IsProcessed = false;
            }

            // loop over pp rows
            list.Sort(new PatientProcedureRecordDateComparer(true));

            foreach (cyviRix.Prm.BusinessObject.Interfaces.IPatientProcedure ip1 in list)
            {
                PatientProcedure ppi1 = ip1 as PatientProcedure;
                if (ppi1 != null && !ppi1.IsProcessed && ppi1.ProcedureHistoryTermUid != Guid.Empty)
                {
                    // mark processed and accumulate 
                    ppi1.IsProcessed = true;
                    plist.Add(ppi1);

                    // see what matches with term uid
                    foreach (cyviRix.Prm.BusinessObject.Interfaces.IPatientProcedure ip in list)
                    {
                        PatientProcedure ppi = ip as PatientProcedure;
                        // Every later unprocessed record with the same term uid joins this group
                        // and is marked, so it cannot start or join another group.
                        if (ppi != null && !ppi.IsProcessed && ppi1.ProcedureHistoryTermUid == ppi.ProcedureHistoryTermUid)
                        {
                            ppi.IsProcessed = true;
                            plist.Add(ppi);
                        }
                    }

                    if (plist.Count > 0)
                    {
                        plist.Sort(new PatientProcedureRecordDateComparer(true));
                        // After the descending date sort, element zero is the newest record of the
                        // group.
                        newList.Add(plist[0]);
                        plist.Clear();
                    }
                }
            }

            if (plist.Count > 0)
            {
                plist.Sort(new PatientProcedureRecordDateComparer(true));
                newList.Add(plist[0]);
                plist.Clear();
            }

            // loop over pp rows
            foreach (cyviRix.Prm.BusinessObject.Interfaces.IPatientProcedure ip1 in list)
            {
                PatientProcedure ppi1 = ip1 as PatientProcedure;
                // This pass sees only records the term pass left unprocessed, so a record matched
                // by term is never regrouped by procedure uid.
                if (ppi1 != null && !ppi1.IsProcessed && ppi1.ProcedureUid != Guid.Empty)
                {
                    // mark processed and accumulate 
                    ppi1.IsProcessed = true;
                    plist.Add(ppi1);

                    // see what matches
                    foreach (cyviRix.Prm.BusinessObject.Interfaces.IPatientProcedure ip in list)
                    {
                        PatientProcedure ppi = ip as PatientProcedure;
                        if (ppi != null && !ppi.IsProcessed && ppi1.ProcedureUid == ppi.ProcedureUid)
                        {
                            ppi.IsProcessed = true;
                            plist.Add(ppi);
                        }
                    }

                    if (plist.Count > 0)
                    {
                        plist.Sort(new PatientProcedureRecordDateComparer(true));
                        newList.Add(plist[0]);
                        plist.Clear();
                    }
                }
            }

            if (plist.Count > 0)
            {
                plist.Sort(new PatientProcedureRecordDateComparer(true));
                newList.Add(plist[0]);
                plist.Clear();
            }

            return newList;
        }

        /// <summary>
        /// Builds the conditions shared by every query here: active on or before asOfDate (when it
        /// has a value), the stored patient, and the stored history group. A non-empty
        /// restricted-visit list adds the visit filter.
        /// </summary>
        public DynamicQualifier CreateBasicQualifier(NeoDate asOfDate)
        {
            DynamicQualifier qualifier = new DynamicQualifier();

            if (asOfDate.HasValue)
            {
                qualifier.AppendCondition("ActiveDate", DynamicQualifier.ComparisonType.LessThanOrEqual, asOfDate);
            }
            qualifier.AppendCondition("PatientUid", DynamicQualifier.ComparisonType.Equal, this.patientUid);
            qualifier.AppendCondition("HistoryGroupUid", DynamicQualifier.ComparisonType.Equal, this.historyGroupUid);

            // add the restricted visits
            if (restrictedVisitUids != null)
            {
                if (restrictedVisitUids.Count > 0)
                {
                    // With restricted visits, a record passes when its VisitUid differs from
                    // every restricted uid, or when it has no visit (Guid.Empty). A null or empty
                    // list adds no visit condition.
                    qualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
                    qualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.And);

                    // Adds one NotEqual condition per restricted uid inside the AND group. Two
                    // uids give (VisitUid != u1 AND VisitUid != u2) OR VisitUid == Guid.Empty.
                    for (int original = 0; original < restrictedVisitUids.Count; original++)
                    {
                        qualifier.AppendCondition("VisitUid", DynamicQualifier.ComparisonType.NotEqual, restrictedVisitUids[original]);
                    }

                    qualifier.EndGroupCondition();
                    qualifier.AppendCondition("VisitUid", DynamicQualifier.ComparisonType.Equal, Guid.Empty);
                    qualifier.EndGroupCondition();
                }
            }

            return qualifier;
        }

        /// <summary>
        /// Given a patient procedure uid and grouping uid, get all the recent versions.
        /// </summary>
        /// <param name="patientProcedureUid"></param>
        /// <param name="groupingUid"></param>
        /// <param name="asOfDate"></param>
        /// <returns></returns>
        public IEntityObjectList<PatientProcedureHistory> GetLatestDetailList(Guid patientProcedureUid, Guid groupingUid, NeoDate asOfDate)
        {
            FetchSpecification fs = new FetchSpecification(typeof(PatientProcedureHistory));

            DynamicQualifier qualifier = CreateBasicQualifier(asOfDate);
            qualifier.AppendCondition("PatientProcedureUid", DynamicQualifier.ComparisonType.Equal, patientProcedureUid);
            qualifier.AppendCondition("GroupingUid", DynamicQualifier.ComparisonType.Equal, groupingUid);
            // The fetch applies the shared conditions plus the two uid matches.
            fs.Qualifier = qualifier.Qualifer;

            IEntityObjectList<PatientProcedureHistory> list = (IEntityObjectList<PatientProcedureHistory>)this.objectContext.GetLocalObjects(fs);
            // The result is ordered newest first by record date, with sort date or last-modified
            // date breaking ties.
            list.Sort(new PatientProcedureRecordDateComparer(true));

            return list;
        }


        /// <summary>
        /// Given a procedure uid or procedure history term uid, get all the procedure history records and compact them
        /// down to the most recent one per patient procedure.
        /// </summary>
        /// <param name="procedureUid"></param>
        /// <param name="procedureHistoryTermUid"></param>
        /// <param name="asOfDate"></param>
        /// <returns></returns>
        public IEntityObjectList<PatientProcedureHistory> GetAllLatestList(Guid procedureUid,
                                                                   Guid procedureHistoryTermUid,
                                                                   NeoDate asOfDate)
        {
            FetchSpecification fs = new FetchSpecification(typeof(PatientProcedureHistory));

            DynamicQualifier qualifier = CreateBasicQualifier(asOfDate);
            // A non-empty term uid takes precedence and the procedure uid is then ignored. When
            // both are empty, only the shared conditions apply.
            if (procedureHistoryTermUid != Guid.Empty)
            {
                qualifier.AppendCondition("ProcedureHistoryTermUid", DynamicQualifier.ComparisonType.Equal, procedureHistoryTermUid);
            }
            else if (procedureUid != Guid.Empty)
            {
                qualifier.AppendCondition("ProcedureUid", DynamicQualifier.ComparisonType.Equal, procedureUid);
            }
            fs.Qualifier = qualifier.Qualifer;

            IEntityObjectList<PatientProcedureHistory> list = (IEntityObjectList<PatientProcedureHistory>)this.objectContext.GetLocalObjects(fs);
            // Sorting by the uid text places records of the same patient procedure next to each
            // other, so the loop can handle them as consecutive runs.
            list.Sort(new GroupPatientProcedureUidComparer());

            Guid lastGroup = Guid.Empty;
            IEntityObjectList<PatientProcedureHistory> newList = Neo.Core.ObjectContext.EntityMapFactory.CreateEntityList<PatientProcedureHistory>();
            IEntityObjectList<PatientProcedureHistory> tempList = Neo.Core.ObjectContext.EntityMapFactory.CreateEntityList<PatientProcedureHistory>();

            // Walks the runs and keeps the newest record of each. With records P1a and P1b
            // followed by P2, the first two are collected; at P2 the newest of P1 is emitted and
            // tempList restarts with P2. The code after the loop emits P2.
            foreach (PatientProcedureHistory pph in list)
            {
                if (lastGroup == Guid.Empty)
                {
                    lastGroup = pph.PatientProcedureUid;
                }

                if (pph.PatientProcedureUid != lastGroup)
                {
                    lastGroup = pph.PatientProcedureUid;
                    if (tempList.Count > 0)
                    {
                        tempList.Sort(new PatientProcedureRecordDateComparer(true));
                        newList.Add(tempList[0]);
                        tempList.Clear();
                        tempList.Add(pph);
                    }
                }
                else
                {
                    tempList.Add(pph);
                }
            }

            if (tempList.Count > 0)
            {
                tempList.Sort(new PatientProcedureRecordDateComparer(true));
                newList.Add(tempList[0]);
                tempList.Clear();
            }

            // The final list is ordered newest first across all procedures, not by uid.
            newList.Sort(new PatientProcedureRecordDateComparer(true));

            return newList;
        }


        /// <summary>
        /// Get a list of all the most recent patient procedures.
        /// </summary>
        /// <param name="asOfDate"></param>
        /// <param name="showingDeleted"></param>
        /// <returns></returns>
        public IEntityObjectList<PatientProcedure> GetMostRecentList(NeoDate asOfDate, bool showingDeleted)
        {
            FetchSpecification fs = new FetchSpecification(typeof(PatientProcedure));

            DynamicQualifier qualifier = CreateBasicQualifier(asOfDate);

            // we don't want to load any inactive procedures into this list
            if (showingDeleted == false)
            {
                qualifier.AppendCondition("InactiveDate", DynamicQualifier.ComparisonType.Equal, null);
            }
            else
            {
                qualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
                qualifier.AppendCondition("InactiveDate", DynamicQualifier.ComparisonType.Equal, null);
                qualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.And);
                qualifier.AppendCondition("InactiveDate", DynamicQualifier.ComparisonType.NotEqual, new NeoDate(1753, 1, 1));
                qualifier.AppendCondition("IsDelete", DynamicQualifier.ComparisonType.Equal, 1);
                qualifier.EndGroupCondition();
                qualifier.EndGroupCondition();
            }

            fs.Qualifier = qualifier.Qualifer;
            // Searches only procedures already loaded in the context. The constructor's fetch is
            // what fills it.
            IEntityObjectList<PatientProcedure> tempList = (IEntityObjectList<PatientProcedure>)this.objectContext.GetLocalObjects(fs);

            // keep only the newest record of each procedure.
            tempList = this.RemoveHistoryRecentList(tempList);

            // The reduced list is returned in FullDescription order for display.
            tempList.Sort(new PatientProcedureNameComparer());

            return tempList;
        }
    }

    /// <summary>
    /// Compares ppRecords by name
    /// </summary>
    public class PatientProcedureNameComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            cyviRix.Prm.BusinessObject.Interfaces.IPatientProcedure ppX = x as cyviRix.Prm.BusinessObject.Interfaces.IPatientProcedure;
            cyviRix.Prm.BusinessObject.Interfaces.IPatientProcedure ppY = y as cyviRix.Prm.BusinessObject.Interfaces.IPatientProcedure;

            string ppName1 = string.Empty;
            string ppName2 = string.Empty;

            // Both arguments are assumed to implement IPatientProcedure. The culture-sensitive
            // comparison then orders them by FullDescription.
            ppName1 = ppX.FullDescription;
            ppName2 = ppY.FullDescription;

            return string.Compare(ppName1, ppName2);
        }
    }

    /// <summary>
    /// Compares pp records by records date regardless of type.
    /// </summary>
    public class PatientProcedureRecordDateComparer : IComparer
    {
        private bool descending;

        public PatientProcedureRecordDateComparer(bool descending)
        {
            this.descending = descending;
        }

        /// <summary>
        /// Builds a fixed-width digit string: the record date first, then the sort date, or the
        /// last-modified date if there is no sort date. Each part has the same length, so string
        /// order matches date order. Record date decides first, and the second date only breaks
        /// ties. A missing date uses the constant, which sorts earliest.
        /// </summary>
        private string MakeTag(cyviRix.Prm.BusinessObject.Interfaces.IPatientProcedure pp)
        {
            string tag = "";

            if (pp.RecordDateTimeNull.HasValue)
            {
                tag += pp.RecordDateTime.ToString("yyyyMMddHHmmssffff");
            }
            else
            {
                tag += "175301010000000000";  // default minimal date
            }

            // try and use the sort date
            if (!pp.IsDBNullValue("SortDate"))
            {
                tag += pp.SortDate.ToString("yyyyMMddHHmmssffff");
            }
            else if (!pp.IsDBNullValue("LastModifiedDate"))
            {
                tag += pp.LastModifiedDate.ToString("yyyyMMddHHmmssffff");
            }
            else
            {
                tag += "175301010000000000";  // default minimal date
            }
            return tag;
        }

        public int Compare(object x, object y)
        {
            cyviRix.Prm.BusinessObject.Interfaces.IPatientProcedure ppX = x as cyviRix.Prm.BusinessObject.Interfaces.IPatientProcedure;
            cyviRix.Prm.BusinessObject.Interfaces.IPatientProcedure ppY = y as cyviRix.Prm.BusinessObject.Interfaces.IPatientProcedure;

            string xEntryTag = MakeTag(ppX);
            string yEntryTag = MakeTag(ppY);

            // Descending swaps the arguments, so the newest tag comes first. Every call in this
            // code passes true.
            if (descending)
            {
                return string.Compare(yEntryTag, xEntryTag);
            }
            else
            {
                return string.Compare(xEntryTag, yEntryTag);
            }
        }
    }


    public class GroupPatientProcedureUidComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            PatientProcedureHistory ppX = x as PatientProcedureHistory;
            PatientProcedureHistory ppY = y as PatientProcedureHistory;

            // The uid text gives a consistent order, so equal uids end up adjacent. The order
            // between different uids only groups records and is not chronological.
            return string.Compare(ppX.PatientProcedureUid.ToString(),
                                  ppY.PatientProcedureUid.ToString());

        }
    }
}
