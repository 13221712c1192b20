using System;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// A recipient of a portal message: a person, or a user or group.
    /// </summary>
    public class IcPatientPortalMessageTo
    {
        public bool ToIsPerson { get; set; }
        public Guid ToUid { get; set; }
        public string ToName { get; set; }
    }
}
