using cyviRix.FrameworkBO.FND.Documents.Models;

namespace cyviRix.FrameworkBO.FND.Documents.Interfaces
{
    /// <summary>
    /// Adds the patient's medication summary report to an education form.
    /// </summary>
    public interface IFndEduFormPatientMedicationSummaryReportAdd
    {
        bool Add(FndEduFormAddPatientMedicationSummaryReportArgs args);
    }
}
