/*
 * Holds a patient's name, string id, provider and service site as text; PatientPrograms is typed
 * object.
 */
namespace AppService.Core.Models.FacilityPortal
{
    public class FacilityPatientDetailsDto
    {
        public string FirstName { get; set; }
        public string Id { get; set; }
        public string LastName { get; set; }
        public object PatientPrograms { get; set; }
        public string Provider { get; set; }
        public string ServiceSite { get; set; }
    }
}
