/*
 * Patient registration fields as plain strings: name parts, birth date, email, phone and a street
 * address, plus a PatientIdentifier typed as object.
 */
namespace AppService.Core.Models.Identity
{
    public class PatientIdentityRegistrationDto
    {
        public string AddressLine1 { get; set; }
        public string City { get; set; }
        public string DateOfBirth { get; set; }
        public string Email { get; set; }
        public string FamilyName { get; set; }
        public string GivenName { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Typed object, so any value fits, and nothing here checks its form.
        /// </summary>
        public object PatientIdentifier { get; set; }
        public string PhoneNumber { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
    }
}
