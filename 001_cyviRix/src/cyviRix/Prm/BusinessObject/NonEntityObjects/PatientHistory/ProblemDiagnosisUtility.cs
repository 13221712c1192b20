using System;
using System.Data;
using cyviRix.Framework.Context;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory
{
    /// <summary>
    /// Adds and changes a patient's problem/diagnosis history rows for one visit. A change writes a new current
    /// history row and retires the row it replaces (IsCurrentHistoryRow), so earlier states stay readable.
    /// </summary>
    public partial class ProblemDiagnosisUtility
    {
        protected readonly Guid patientUid;
        protected readonly Guid visitUid;
        protected readonly NeoDate visitDate;
        protected readonly ObjectContext objectContext;
        protected readonly CurrentUserDto user;

        public ProblemDiagnosisUtility(Guid patientUid, Guid visitUid, NeoDate visitDate, ObjectContext objectContext, CurrentUserDto user)
        {
            this.patientUid = patientUid;
            this.visitUid = visitUid;
            this.visitDate = visitDate;
            this.objectContext = objectContext;
            this.user = user;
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
            ppdh.SnomedCTConceptIdNull = disease.SnomedConceptID;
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
        /// Writes the deletion as a new current history row (IsDelete, with the reason as its notes) and retires
        /// the given row; returns the new row.
        /// </summary>
        public PatientProblemDiagnosisHistory MarkAsDeleted(PatientProblemDiagnosisHistory ppdh, string reason)
        {
            PatientProblemDiagnosisHistory newRow = CopyToNewHistoryRow(ppdh);
            newRow.IsDelete = true;
            newRow.Inactive = true;
            newRow.InactiveDate = DateTime.Now;
            newRow.Notes = reason;
            return newRow;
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
            ppdh.IsActive = true;
            ppdh.IsCreated = true;
            ppdh.ProblemStatusUid = SystemGuid.ProblemDiagnosisStatusActive;
            ppdh.RecordDateTime = NeoDate.IsNullOrEmpty(visitDate) ? new NeoDate(DateTime.Now) : visitDate;
            Stamp(ppdh);
            return ppdh;
        }

        private PatientProblemDiagnosisHistory CopyToNewHistoryRow(PatientProblemDiagnosisHistory ppdh)
        {
            PatientProblemDiagnosisHistory newRow = new PatientProblemDiagnosisHistoryFactory(objectContext).CreateObject();
            foreach (DataColumn column in ppdh.Row.Table.Columns)
            {
                if (column.ColumnName != "PatientProblemDiagnosisHistoryUid" && !column.ReadOnly)
                {
                    newRow.Row[column.ColumnName] = ppdh.Row[column.ColumnName];
                }
            }
            ppdh.IsCurrentHistoryRow = false;
            newRow.IsCurrentHistoryRow = true;
            newRow.VisitUid = visitUid;
            Stamp(newRow);
            return newRow;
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
