using System;

namespace AppService.Core.Models.FND.ActiveProblem
{
    public class ActiveProblemItemDto
    {
        public DateTime ActiveDate { get; set; }
        public object CurrentAssessment { get; set; }
        public object CurrentDxPlan { get; set; }
        public object CurrentUserPreviousAssessment { get; set; }
        public object CurrentUserPreviousDxPlan { get; set; }
        public object DSMAxis { get; set; }
        public string Description { get; set; }
        public string DiagnosisType { get; set; }
        public Guid DxTileConfigurationId { get; set; }
        public Guid GroupingId { get; set; }
        public string HCCDiseaseDSTValue { get; set; }
        public string ImoCategory { get; set; }
        public DateTime InactiveDate { get; set; }
        public bool IsCompleteNote { get; set; }
        public DateTime? LastDiagnosisDate { get; set; }
        public string Notes { get; set; }
        public int OccurrenceCount { get; set; }
        public DateTime? OnsetTimeFrame { get; set; }
        public object Pk { get; set; }
        public object PreviousAssessment { get; set; }
        public object PreviousDxPlan { get; set; }
        public AppService.Core.Models.FND.DST.DstDxTextDto PreviousDxPlanSameNoteType { get; set; }
        public ProblemStatusItemDto ProblemStatus { get; set; }
        public string ProblemStory { get; set; }
        public string ProviderId { get; set; }
        public string ProviderName { get; set; }
        public object ReasonForDeleteRequired { get; set; }
        public DateTime? RecordedDate { get; set; }
        public object RelatedVisitPresent { get; set; }
        public DateTime? ResolvedTimeFrame { get; set; }
        public string SnomedConceptID { get; set; }
        public object SortTag { get; set; }
        public string VisitDiagnosisId { get; set; }
    }
}
