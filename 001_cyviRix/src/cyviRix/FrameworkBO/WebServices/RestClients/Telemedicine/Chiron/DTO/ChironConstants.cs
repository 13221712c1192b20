/*
 * String constants for a telemedicine REST client: relative v1 resource paths, each starting with
 * a slash, and the TEST and PROD environment codes.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO
{
    public static class ChironConstants
    {
        public const string V1_RESOURCE_APPOINTMENTS = "/v1/appointments";
        public const string V1_RESOURCE_OATH2 = "/v1/oauth2/token";
        public const string V1_RESOURCE_USERS = "/v1/users";
        public const string V1_RESOURCE_PATIENTS = "/v1/patients";
        public const string V1_RESOURCE_PAYMENTS = "/v1/payments";
        public const string V1_RESOURCE_PRACTICES = "/v1/practices";
        public const string V1_RESOURCE_PROVIDERS = "/v1/providers";
        /// <summary>
        /// Single sign-on token path, kept separate from the OAuth2 token path above.
        /// </summary>
        public const string V1_RESOURCE_SSOTOKEN = "/v1/sso/token";

        public const string NORSAVIA_TEST = "TEST";
        public const string NORSAVIA_PRODUCTION = "PROD";


    }
}
