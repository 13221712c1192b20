using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject.NonEntityObjects.ProblemDiagnosis;
using FrameworkBO.Util.ProblemDiagnosis;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory
{
    /// <summary>
    /// Reads and changes a patient's problem/diagnosis history (PatientProblemDiagnosisHistory rows, one group per
    /// problem) for one visit. A change made on a visit that did not write the group's latest row adds the row that
    /// stands from the visit date (see <see cref="HistoryRows"/>), so earlier states stay readable; the visit's own
    /// latest row is changed in place. Rows of restricted visits are not shown.
    /// </summary>
    public partial class ProblemDiagnosisUtility
    {
        protected readonly Guid patientUid;
        protected readonly Guid visitUid;
        protected readonly NeoDate visitDate;
        protected readonly ObjectContext objectContext;
        protected readonly CurrentUserDto user;
        protected readonly List<Guid> restrictedVisitUids;

        public ProblemDiagnosisUtility(Guid patientUid, ObjectContext objectContext, CurrentUserDto user)
            : this(patientUid, Guid.Empty, NeoDate.Null, objectContext, null, user)
        {
        }

        public ProblemDiagnosisUtility(Guid patientUid, Guid visitUid, NeoDate visitDate, ObjectContext objectContext, CurrentUserDto user)
            : this(patientUid, visitUid, visitDate, objectContext, null, user)
        {
        }

        public ProblemDiagnosisUtility(Guid patientUid, Guid visitUid, NeoDate visitDate, ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user)
        {
            this.patientUid = patientUid;
            this.visitUid = visitUid;
            this.visitDate = visitDate;
            this.objectContext = objectContext;
            this.restrictedVisitUids = restrictedVisitUids ?? new List<Guid>();
            this.user = user;
        }

        /// <summary>
        /// The problems as they stood on the date (the current ones with no date), one row per problem, filtered and
        /// sorted as the criteria say: deleted ones hidden, only active statuses, problems or diagnoses only.
        /// </summary>
        public IEntityObjectList<PatientProblemDiagnosisHistory> GetCurrentListWithFilter(PatientMedicalHxFilterCriteria filter, NeoDate asOfDate)
        {
            filter = filter ?? new PatientMedicalHxFilterCriteria();
            var list = ObjectContext.EntityMapFactory.CreateEntityList<PatientProblemDiagnosisHistory>();
            foreach (PatientProblemDiagnosisHistory row in HistoryRows.Standing(PatientRows(), asOfDate))
            {
                if ((filter.DoNotShowDeleted || filter.ShowOnlyActive) && row.IsDelete)
                {
                    continue;
                }
                if (filter.ShowOnlyActive && row.ProblemStatusUid != Guid.Empty && row.ProblemStatus != null && !row.ProblemStatus.ActiveStatus)
                {
                    continue;
                }
                if ((filter.MedicalHistoryMode == MedicalHistoryModeType.ReturnPatientProblemsOnly && !row.IsPatientProblem)
                    || (filter.MedicalHistoryMode == MedicalHistoryModeType.ReturnDiagnosesOnly && row.IsPatientProblem))
                {
                    continue;
                }
                list.Add(row);
            }
            list.Sort(new SortProblemDiagnosisComparer(filter));
            return list;
        }

        /// <summary>The group's rows active by the date (all with no date), newest first.</summary>
        public IEntityObjectList<PatientProblemDiagnosisHistory> GetGroupHistoryList(Guid groupingUid, NeoDate asOfDate)
        {
            var list = ObjectContext.EntityMapFactory.CreateEntityList<PatientProblemDiagnosisHistory>();
            foreach (PatientProblemDiagnosisHistory row in HistoryRows.Newest(GroupRows(groupingUid).Where(r => HistoryRows.StartedBy(r, asOfDate))))
            {
                list.Add(row);
            }
            return list;
        }

        /// <summary>How many history rows the row's problem had by the date.</summary>
        public int HistoryCount(PatientProblemDiagnosisHistory ppdh, NeoDate asOfDate)
        {
            return GroupRows(ppdh.GroupingUid).Count(r => HistoryRows.StartedBy(r, asOfDate));
        }

        /// <summary>The latest row of the row's problem (the row itself when it stands alone).</summary>
        public PatientProblemDiagnosisHistory GetIsCurrentHistoryRowByGroup(PatientProblemDiagnosisHistory ppdh)
        {
            return HistoryRows.Latest(GroupRows(ppdh.GroupingUid)) ?? ppdh;
        }

        /// <summary>
        /// Whether the row may be changed in place or rolled back: it is its problem's latest row and this visit wrote
        /// it. Any other row is part of the record; a change adds a row and a delete needs a reason.
        /// </summary>
        public bool CanModifyHistory(PatientProblemDiagnosisHistory ppdh)
        {
            return visitUid != Guid.Empty && ppdh.VisitUid == visitUid && ReferenceEquals(GetIsCurrentHistoryRowByGroup(ppdh), ppdh);
        }

        /// <summary>Deletes the problem's latest row and makes the one before it current again; returns that one, or null.</summary>
        public PatientProblemDiagnosisHistory DeleteRollbackMostRecentHistoryItem(PatientProblemDiagnosisHistory ppdh)
        {
            return HistoryRows.Rollback(ppdh, GroupRows(ppdh.GroupingUid));
        }

        /// <summary>Sets the status (and IsActive from it); returns the row that holds the change.</summary>
        public PatientProblemDiagnosisHistory UpdateProblemStatus(PatientProblemDiagnosisHistory ppdh, Guid problemStatusUid)
        {
            PatientProblemDiagnosisHistory row = RowToChange(ppdh);
            row.ProblemStatusUid = problemStatusUid;
            ListProblemStatus status = objectContext.GetObject<ListProblemStatus>(problemStatusUid);
            row.IsActive = status != null ? status.ActiveStatus : problemStatusUid == SystemGuid.ProblemDiagnosisStatusActive;
            return row;
        }

        public PatientProblemDiagnosisHistory UpdateProvider(PatientProblemDiagnosisHistory ppdh, Guid providerUid)
        {
            PatientProblemDiagnosisHistory row = RowToChange(ppdh);
            row.ProviderUid = providerUid;
            return row;
        }

        public PatientProblemDiagnosisHistory UpdateNotes(PatientProblemDiagnosisHistory ppdh, string notes)
        {
            PatientProblemDiagnosisHistory row = RowToChange(ppdh);
            row.Notes = notes;
            return row;
        }

        public PatientProblemDiagnosisHistory UpdateDSMAxis(PatientProblemDiagnosisHistory ppdh, string dsmAxis)
        {
            PatientProblemDiagnosisHistory row = RowToChange(ppdh);
            row.DSMAxis = dsmAxis;
            return row;
        }

        public PatientProblemDiagnosisHistory UpdateOnsetTimeFrame(PatientProblemDiagnosisHistory ppdh, InitTimeFrameProperties timeFrame)
        {
            PatientProblemDiagnosisHistory row = RowToChange(ppdh);
            timeFrame.ApplyTo(row.OnsetTimeFrame, objectContext);
            return row;
        }

        public PatientProblemDiagnosisHistory UpdateResolvedTimeFrame(PatientProblemDiagnosisHistory ppdh, InitTimeFrameProperties timeFrame)
        {
            PatientProblemDiagnosisHistory row = RowToChange(ppdh);
            timeFrame.ApplyTo(row.ResolvedTimeFrame, objectContext);
            return row;
        }

        /// <summary>
        /// Adds a problem for a disease of the disease list, named after it; null when the disease is unknown.
        /// </summary>
        public PatientProblemDiagnosisHistory AddProblemDiagnosis(Guid diseaseUid)
        {
            ListDisease disease = new ListDiseaseFactory(objectContext).FindObject(diseaseUid);
            if (disease == null)
            {
                return null;
            }
            PatientProblemDiagnosisHistory ppdh = CreateProblemRow(disease.Name);
            ppdh.DiseaseUid = disease.DiseaseUid;
            ppdh.SnomedCTConceptIdNull = long.TryParse(disease.SnomedConceptID, out long conceptId) ? conceptId : (long?)null;
            return ppdh;
        }

        /// <summary>
        /// Adds a problem coded by an ICD-9 or an ICD-10 code (the other one null); the code that is given also
        /// becomes the row's code. Null when neither code is given.
        /// </summary>
        public PatientProblemDiagnosisHistory AddProblemDiagnosis(string code9, string code10, string name)
        {
            if (string.IsNullOrEmpty(code9) && string.IsNullOrEmpty(code10))
            {
                return null;
            }
            PatientProblemDiagnosisHistory ppdh = CreateProblemRow(name);
            ppdh.Code9 = code9;
            ppdh.Code10 = code10;
            ppdh.Code = string.IsNullOrEmpty(code10) ? code9 : code10;
            ppdh.CodeDescription = name;
            return ppdh;
        }

        /// <summary>
        /// Writes the deletion, with the reason as its notes, as the row that stands from the visit date; returns it.
        /// </summary>
        public PatientProblemDiagnosisHistory MarkAsDeleted(PatientProblemDiagnosisHistory ppdh, string reason)
        {
            PatientProblemDiagnosisHistory newRow = RowToChange(ppdh);
            newRow.IsDelete = true;
            newRow.Notes = reason;
            return newRow;
        }

        /// <summary>The patient's rows, those of restricted visits left out.</summary>
        private IEnumerable<PatientProblemDiagnosisHistory> PatientRows()
        {
            return new PatientProblemDiagnosisHistoryFactory(objectContext).Find("PatientUid = {0}", patientUid)
                .Where(r => r.VisitUid == Guid.Empty || !restrictedVisitUids.Contains(r.VisitUid));
        }

        private IEnumerable<PatientProblemDiagnosisHistory> GroupRows(Guid groupingUid)
        {
            return new PatientProblemDiagnosisHistoryFactory(objectContext).Find("GroupingUid = {0}", groupingUid);
        }

        /// <summary>The row itself when this visit may change it, else the new row that stands from the visit date.</summary>
        private PatientProblemDiagnosisHistory RowToChange(PatientProblemDiagnosisHistory ppdh)
        {
            PatientProblemDiagnosisHistory row = CanModifyHistory(ppdh)
                ? ppdh
                : HistoryRows.NewVersion(ppdh, GroupRows(ppdh.GroupingUid), RecordDate,
                    () => new PatientProblemDiagnosisHistoryFactory(objectContext).CreateObject());
            row.VisitUid = visitUid;
            row.RecordDateTime = RecordDate;
            Stamp(row);
            return row;
        }

        private NeoDate RecordDate
        {
            get { return NeoDate.IsNullOrEmpty(visitDate) ? new NeoDate(DateTime.Today) : visitDate; }
        }

        private PatientProblemDiagnosisHistory CreateProblemRow(string name)
        {
            PatientProblemDiagnosisHistory ppdh = new PatientProblemDiagnosisHistoryFactory(objectContext).CreateObject();
            ppdh.PatientUid = patientUid;
            ppdh.VisitUid = visitUid;
            ppdh.GroupingUid = Guid.NewGuid();
            ppdh.Name = name;
            ppdh.IsPatientProblem = true;
            ppdh.IsCurrentHistoryRow = true;
            ppdh.Sequence = 1;
            ppdh.IsActive = true;
            ppdh.IsCreated = true;
            ppdh.ProblemStatusUid = SystemGuid.ProblemDiagnosisStatusActive;
            ppdh.RecordDateTime = RecordDate;
            ppdh.ActiveDate = RecordDate;
            Stamp(ppdh);
            return ppdh;
        }

        private void Stamp(PatientProblemDiagnosisHistory ppdh)
        {
            ppdh.LastModifiedDate = DateTime.Now;
            if (user != null)
            {
                ppdh.LastModifiedByUid = user.UserUid;
            }
        }
    }
}
