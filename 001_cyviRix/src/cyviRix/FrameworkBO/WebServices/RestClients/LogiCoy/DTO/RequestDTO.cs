/*
 * Groups the patient, provider, location and state list for a request. The constructor sets only
 * those four, so baseURL, base64Auth and testOrProd stay null until the caller assigns them.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy.DTO;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy.DTO
{
    public class RequestDTO
    {
        public string baseURL { get; set; }
        public string base64Auth { get; set; }
        public string testOrProd { get; set; }

        public LocationDTO location { get; set; }
        public PatientDTO patient { get; set; }
        public ProviderDTO provider { get; set; }
        public StatesDTO states { get; set; }

        public RequestDTO(PatientDTO pat, ProviderDTO prov, LocationDTO loc, StatesDTO st)
        {
            patient = pat;
            provider = prov;
            location = loc;
            states = st;
        }
    }

    public class StatesDTO
    {
        /// <summary>
        /// This is a public field, not a property, and it has no initializer, so it is null until
        /// assigned.
        /// </summary>
        public List<string> states;
    }
}
