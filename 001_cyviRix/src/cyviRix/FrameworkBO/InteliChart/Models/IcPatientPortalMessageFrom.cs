using System;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// The sender of a portal message: a person or a user/group.
    /// </summary>
    public class IcPatientPortalMessageFrom
    {
        public bool FromIsPerson { get; set; }
        public Guid FromUid { get; set; }
        public string FromName { get; set; }
    }
}
