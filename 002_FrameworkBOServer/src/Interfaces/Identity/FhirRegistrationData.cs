using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.IntegrationPartner;

namespace FrameworkBO.Server.Interfaces.Identity
{
    /// <summary>
    /// A practice's FHIR registration request: the kind of registration, the facility and contact
    /// written into the courier configuration, and the steps completed so far.
    /// </summary>
    public class FhirRegistrationData
    {
        public RegistrationType Type { get; set; }
        public string FacilityName { get; set; }
        public string FacilityAddress { get; set; }
        public string FacilityCity { get; set; }
        public string ContactName { get; set; }
        public string ContactEmail { get; set; }
        public string ContactPhone { get; set; }
        public string CourierConfigText { get; set; }
        public List<RegistrationStep> RegistrationSteps { get; set; }
    }
}
