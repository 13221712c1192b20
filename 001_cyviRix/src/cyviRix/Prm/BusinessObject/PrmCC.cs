using System;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// One chief complaint as the note templates use it, filled from a CPP row, a find view row or
    /// a visit row (CcMapper).
    /// </summary>
    public class PrmCC
    {
        public string DiagnosisCode9 { get; set; }
        public string DiagnosisCode10 { get; set; }
        public string DiagnosisDescription { get; set; }
        public bool? FollowupFlagNull { get; set; }
        public string Notes { get; set; }
        public string Preposition { get; set; }
        public Guid RelCCSystemSymptomUid { get; set; }
        public string SymptomName { get; set; }
        public string SystemName { get; set; }
    }
}
