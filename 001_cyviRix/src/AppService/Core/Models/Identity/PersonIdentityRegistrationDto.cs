/*
 * Holds a person's registration fields and reshapes them into one of two anonymous objects, one
 * per target endpoint. Each call reads the current property values, so set the properties before
 * calling.
 */
namespace AppService.Core.Models.Identity
{
    public class PersonIdentityRegistrationDto
    {
        public string AddressLine1 { get; set; }
        public string ChallengeAnswer { get; set; }
        public string ChallengeQuestion { get; set; }
        public string City { get; set; }
        public string DateOfBirth { get; set; }
        public string Email { get; set; }
        public string FamilyName { get; set; }
        public string GivenName { get; set; }
        public string Name { get; set; }
        public string PersonIdentifier { get; set; }
        public string PhoneNumber { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }

        /// <summary>The registration as the identity service's patient endpoint takes it.</summary>
        public object ToPatientDto()
        {
            // Anonymous-type member names are taken from the property names, so renaming a
            // property here renames the field that is sent.
            return new { PersonIdentifier, GivenName, FamilyName, Name, DateOfBirth, Email, PhoneNumber, AddressLine1, City, State, Zip, ChallengeQuestion, ChallengeAnswer };
        }

        /// <summary>The registration as the identity service's practitioner endpoint takes it.</summary>
        public object ToPractionerDto()
        {
            // Leaves out birth date, the address fields and both challenge fields.
            return new { PersonIdentifier, GivenName, FamilyName, Name, Email, PhoneNumber };
        }
    }
}
