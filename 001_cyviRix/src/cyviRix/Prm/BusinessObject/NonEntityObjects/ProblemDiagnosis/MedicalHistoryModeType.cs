namespace cyviRix.Prm.BusinessObject.NonEntityObjects.ProblemDiagnosis
{
    /// <summary>What a medical history list is read for, and which of its items it returns.</summary>
    public enum MedicalHistoryModeType
    {
        ReturnEverything,
        ReturnPatientProblemsOnly,
        ReturnDiagnosesOnly,
        Display,
        ToDate,
        ProblemDetail,
        DiagnosisDetail
    }
}
