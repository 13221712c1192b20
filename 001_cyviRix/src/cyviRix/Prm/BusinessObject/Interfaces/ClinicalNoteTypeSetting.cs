using System;

namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>One clinical note type of the user's settings.</summary>
    public class ClinicalNoteTypeSetting
    {
        public Guid Uid { get; set; }
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
        public bool IncludeInCreate { get; set; }
    }
}
