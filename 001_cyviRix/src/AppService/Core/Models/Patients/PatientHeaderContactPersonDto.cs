/*
 * Three string properties for a contact person's name, phone and relationship; all default to
 * null.
 */
namespace AppService.Core.Models.Patients
{
    public class PatientHeaderContactPersonDto
    {
        public string FullName { get; set; }
        public string PhoneNumber { get; set; }
        public string Relationship { get; set; }
    }
}
