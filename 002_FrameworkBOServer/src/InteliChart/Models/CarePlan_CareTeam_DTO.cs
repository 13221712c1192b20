using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// One row of IcTransmitted_CarePlan_CareTeam_View: a care team member of a care plan.
    /// </summary>
    public class CarePlan_CareTeam_DTO
    {
        public Guid? VendorUserId { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Address { get; set; }
        public string Description { get; set; }
        public string NPI { get; set; }
        public string LocationName { get; set; }
    }
}
