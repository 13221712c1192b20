using System.Collections.Generic;

namespace FrameworkBO.Util.ClincalDocument.Hint.CcdHint
{
    /// <summary>
    /// What the header of a continuity-of-care document is built from: the practice, the patient and the
    /// authoring providers, each named by its key (as text).
    /// </summary>
    public class CcdHintHeader
    {
        public CcdHintItem PracticeSettings { get; set; } = new CcdHintItem();
        public CcdHintItem Patient { get; set; } = new CcdHintItem();
        public List<CcdHintItem> Author { get; set; } = new List<CcdHintItem>();
    }

    /// <summary>One record a hint names by its key.</summary>
    public class CcdHintItem
    {
        public string Uid { get; set; }
    }
}
