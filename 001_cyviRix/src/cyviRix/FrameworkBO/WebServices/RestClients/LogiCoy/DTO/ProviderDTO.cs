/*
 * Holds one provider's role, name, DEA number, NPI and state license as plain strings, none of
 * them checked here.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy.DTO
{
    public class ProviderDTO
    {
        public string Role { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DEANumber { get; set; }
        public string NPI { get; set; }
        public string StateLicense { get; set; }
        public string StateLicenseState { get; set; }
    }
}
