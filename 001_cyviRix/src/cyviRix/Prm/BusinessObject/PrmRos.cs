namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// One review-of-systems symptom as the note templates use it, filled from a CPP row, a find
    /// view row or a visit row (RosMapper).
    /// </summary>
    public class PrmRos
    {
        public bool DefaultDeny { get; set; }
        public int DisplayOrder { get; set; }
        public bool? FollowUpFlagNull { get; set; }
        public string Notes { get; set; }
        public string RosSymptomName { get; set; }
        public int RosSystemDisplayOrder { get; set; }
        public string RosSystemName { get; set; }
    }
}
