/*
 * Bundles the inputs for managing a Direct account: credentials, alternative address, description,
 * active state and facility domain.
 */
namespace FrameworkBO.Util.DirectMail.Normailized
{
    public class AccountManagementParameter
    {
        public AccountManagementParameter()
        {
            // Defaults to one facility per domain; Inactive stays false.
            OneFacilityPerDomain = true;
        }
        public string Username { get; set; }
        public string SecretPswd { get; set; }
        public string AlternativeAddress { get; set; }
        public string AcctDescription { get; set; }
        public bool Inactive { get; set; }
        public bool OneFacilityPerDomain { get; set; }
        public string FacilityDomainName { get; set; }
    }
}
