using System;
using FrameworkBO.Server.InteliChart.Infrastructure;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// A patient's primary contact preference that changed since it was last sent to the portal.
    /// </summary>
    public class ContactPreference_OutOfDate_Dto : IHaveAPatient
    {
        public Guid PersonUid { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }
        public string VendorContactPreferenceID { get; set; }
        public string ContactPreference { get; set; }
        public int? ContactPreferenceType { get; set; }
        public DateTime PersonLastModifiedDate { get; set; }
        public DateTime PatientLastModifiedDate { get; set; }
    }
}
