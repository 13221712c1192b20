using System;

namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>
    /// A row of the problem and diagnosis history (a patient problem or a diagnosis history item) as the problem
    /// list sorting and filtering walks it.
    /// </summary>
    public interface IProblemDiagnosisHistory
    {
        Guid ItemUid { get; }
        string Name { get; }
        DateTime RecordDateTime { get; }
        bool IsPatientProblem { get; }
        bool IsProcessed { get; set; }
        bool IsDelete { get; }
        DateTime? InactiveDate { get; }
        Guid ProblemStatusUid { get; }
        ListProblemStatus ProblemStatus { get; }
    }
}
