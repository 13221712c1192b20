/*
 * One row of the active problem list: description, type, codes and notes, dates for active,
 * inactive, last diagnosis and recording, onset and resolved time frames, provider, status,
 * occurrence count, and several assessment and plan texts for current, previous and same-note-type
 * views.
 */
using System;
using AppService.Core.Models.Common;
using AppService.Core.Models.FND.DST;

namespace AppService.Core.Models.FND.ActiveProblem
{
    public class ActiveProblemItemDto
    {
        /// <summary>
        /// ActiveDate and InactiveDate cannot be null, so an unset one reads as DateTime.MinValue,
        /// while LastDiagnosisDate and RecordedDate read as null when unset.
        /// </summary>
        public DateTime ActiveDate { get; set; }
        /// <summary>
        /// Seven DstDxTextDto fields split assessment from plan and current from previous text;
        /// each carries its own visit id and date, so the visit of one field says nothing about
        /// another.
        /// </summary>
        public DstDxTextDto CurrentAssessment { get; set; }
        public DstDxTextDto CurrentDxPlan { get; set; }
        public DstDxTextDto CurrentUserPreviousAssessment { get; set; }
        public DstDxTextDto CurrentUserPreviousDxPlan { get; set; }
        public string DSMAxis { get; set; }
        public string Description { get; set; }
        public string DiagnosisType { get; set; }
        public Guid DxTileConfigurationId { get; set; }
        public Guid GroupingId { get; set; }
        public decimal HCCDiseaseDSTValue { get; set; }
        public string ImoCategory { get; set; }
        public DateTime InactiveDate { get; set; }
        public bool IsCompleteNote { get; set; }
        public DateTime? LastDiagnosisDate { get; set; }
        public string Notes { get; set; }
        public int OccurrenceCount { get; set; }
        public TimeFrameTypeDto OnsetTimeFrame { get; set; }
        public Guid Pk { get; set; }
        public DstDxTextDto PreviousAssessment { get; set; }
        public DstDxTextDto PreviousDxPlan { get; set; }
        public DstDxTextDto PreviousDxPlanSameNoteType { get; set; }
        public ProblemStatusItemDto ProblemStatus { get; set; }
        public string ProblemStory { get; set; }
        public Guid? ProviderId { get; set; }
        public string ProviderName { get; set; }
        public object ReasonForDeleteRequired { get; set; }
        public DateTime? RecordedDate { get; set; }
        public object RelatedVisitPresent { get; set; }
        public TimeFrameTypeDto ResolvedTimeFrame { get; set; }
        public string SnomedConceptID { get; set; }
        public string SortTag { get; set; }
        public Guid VisitDiagnosisId { get; set; }
    }
}
