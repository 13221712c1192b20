/*
 * A diagnosis history row that inherits all columns and EqualsDiagnosis from
 * PatientProblemDiagnosisHistory and adds only its own key.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientDXHistory : PatientProblemDiagnosisHistory
    {
        public Guid PatientDXHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
