/*
 * History entry with its reported, exam and diagnosis dates as strings. Disease, procedure and
 * hospital are source text, alongside a SNOMED number.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SavlanleRialHistoryDto : VendorIdBase
    {
        public string VendorPersonId;
        public string VendorPracticeId;
        public string VendorMedicalHistoryId;
        public string ReportedDate;
        public string PhysicalExamDate;
        public string DiagnosisDate;
        public string SourclanleRialSystem;
        public string SourceDisease;
        public string SourceProcedure;
        public string HospitalName;
        public string SNOMEDNumber;
        public string VendorModifyDate;
    }
}
