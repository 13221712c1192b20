/*
 * Groups a name and a phone string with an untyped AdditionalCoordinators object; all default to
 * null.
 */
namespace AppService.Core.Models.Patients
{
    public class CareCoordinatorDto
    {
        public object AdditionalCoordinators { get; set; }
        public string FullName { get; set; }
        public string PhoneNumber { get; set; }
    }
}
