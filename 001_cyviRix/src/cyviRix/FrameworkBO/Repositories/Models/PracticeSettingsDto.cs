using cyviRix.Prm.BusinessObject;
using System;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    /// <summary>
    /// Practice Settings Data transfer Object for passing conditional data
    /// </summary>
    public class PracticeSettingsDto
    {
        /// <summary>
        /// Carries only the settings key and name; no behavior is attached.
        /// </summary>
        public Guid PracticeSettingsUid { get; set; }
        public string Name { get; set; }
    }
}
