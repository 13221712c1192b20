using System;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects
{
    /// <summary>The patient's demographics shown with chart items (immunizations, decision-support orders).</summary>
    public class PatientInfo
    {
        public string FullName { get; set; }
        public string Age { get; set; }
        public string Gender { get; set; }
        public DateTime? DOB { get; set; }
    }
}
