/*
 * Holds a patient's id and birth date as text; DateOfDeath is typed object.
 */
namespace AppService.Core.Models.FacilityPortal
{
    public class PatientBannerDto
    {
        public string DateOfBirth { get; set; }
        public object DateOfDeath { get; set; }
        public string Id { get; set; }
    }
}
