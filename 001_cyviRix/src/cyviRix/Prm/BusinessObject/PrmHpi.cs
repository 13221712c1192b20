using System;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// One history-of-present-illness item as the note templates use it, filled from a CPP row, a
    /// find view row or a visit row (HpiMapper).
    /// </summary>
    public class PrmHpi
    {
        public Guid CCSystemUid { get; set; }
        public bool Denies { get; set; }
        public string DiagnosisCode9 { get; set; }
        public string DiagnosisCode10 { get; set; }
        public string DiagnosisDescription { get; set; }
        public bool? FollowUpFlagNull { get; set; }
        public int? HpiCategoryDisplayOrderNull { get; set; }
        public string HpiCategoryName { get; set; }
        public int? HpiDisplayOrderNull { get; set; }
        public string HpiName { get; set; }
        public string Notes { get; set; }
        public bool ProcedurePerformed { get; set; }
        public Guid? ProcedureUid { get; set; }
        public bool SingleSelect { get; set; }
        public string SnomedConceptID { get; set; }
        public int SymptomDisplayOrder { get; set; }
        public string SymptomName { get; set; }
    }
}
