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
        public int PersonIdentifier { get; set; }
        public string PhoneNumber { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
    }
}
