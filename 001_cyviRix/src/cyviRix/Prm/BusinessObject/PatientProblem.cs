/*
 * A problem-list row that inherits all columns and EqualsDiagnosis from
 * PatientProblemDiagnosisHistory, adding only its own key.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientProblem : PatientProblemDiagnosisHistory
    {
        public Guid PatientProblemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
