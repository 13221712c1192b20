/*
 * Static read-only strings holding an eligibility endpoint base URL, whose query key matches
 * ProviderInputDTO.provider_input, plus a username and password.
 */
using Newtonsoft.Json;

namespace FrameworkBO.WebServices.Mitochon
{
    public class MitochonConstants
    {
        public static readonly string baseUrl =
            "http://eligibility-api.example/ehr/eligibility_dralano?provider_input=";

        public static readonly string username = "<username>";
        public static readonly string password = "<password>";
    }
}
