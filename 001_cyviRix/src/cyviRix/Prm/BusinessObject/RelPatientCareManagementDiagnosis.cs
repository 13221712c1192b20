/*
 * Presents a care management diagnosis row as a financial note diagnosis. Its own key doubles as
 * FinancialNoteDiagnosisUid, and its codes and descriptions are read from the linked ListDiagnosis
 * rather than stored on the row. Every code property goes through Dx, so all of them are null
 * together when there is no Row or no linked diagnosis.
 */
using System;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject.Interfaces;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A diagnosis a care management definition bills for; it is a diagnosis of the financial note made from it.</summary>
    public class RelPatientCareManagementDiagnosis : EntityObject, IFinancialNoteDiagnosis
    {
        public Guid RelPatientCareManagementDiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientCareManagementUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListDiagnosis Diagnosis { get { return GetRelatedObject<ListDiagnosis>("DiagnosisUid"); } set { SetRelatedObject("DiagnosisUid", value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }

        public Guid FinancialNoteDiagnosisUid { get { return RelPatientCareManagementDiagnosisUid; } }
        /// <summary>The codes of the diagnosis the row names.</summary>
        public string Code { get { return Dx == null ? null : Dx.Code; } }
        public string Code9 { get { return Dx == null ? null : Dx.Code9; } }
        public string Code10 { get { return Dx == null ? null : Dx.Code10; } }
        public string CodeDescription { get { return Dx == null ? null : Dx.CodeDescription; } }
        public string FullDescription { get { return Dx == null ? null : Dx.FullDescription; } }
        /// <summary>
        /// Derived, not stored. A null or empty Code10 reports ICD9, and any other value reports
        /// ICD10. With no Row, Code10 is null, so this gives ICD9.
        /// </summary>
        public DiagnosisCodeType CodeType { get { return string.IsNullOrEmpty(Code10) ? DiagnosisCodeType.ICD9 : DiagnosisCodeType.ICD10; } }
        /// <summary>
        /// Checks Row first, so with no Row it returns null without touching Diagnosis.
        /// </summary>
        ListDiagnosis Dx { get { return Row == null ? null : Diagnosis; } }
    }
}
