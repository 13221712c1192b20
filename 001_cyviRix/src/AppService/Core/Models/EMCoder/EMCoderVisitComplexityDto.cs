/*
 * Inputs for rating a visit's complexity: three medical decision-making levels for data, problems
 * and risk, type and place of service with detail, time as text, a counseling description, and an
 * untyped level of service.
 */
namespace AppService.Core.Models.EMCoder
{
    public class EMCoderVisitComplexityDto
    {
        public string BasedOnTypeID { get; set; }
        public string CounselingDescription { get; set; }
        public object LevelOfService { get; set; }
        public int MedicalDecisionMakingDataLevel { get; set; }
        public int MedicalDecisionMakingProblemsLevel { get; set; }
        public int MedicalDecisionMakingRiskLevel { get; set; }
        public int PlaceOfService { get; set; }
        public int PlaceOfServiceDetail { get; set; }
        public string Time { get; set; }
        public int TypeOfService { get; set; }
    }
}
