/*
 * The top-level JSON body that NorsaviaRequest posts. The lower-case property names become the
 * JSON keys exactly, and unset members such as transmissionType serialize as null.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth.DTO
{
    public class RequestDTO
    {
        public string baseURL { get; set; }
        public string base64Auth { get; set; }

        public string transmissionType { get; set; }

        public string testOrProd { get; set; }

        public LocationDTO location { get; set; }
        public PatientDTO patient { get; set; }
        public ProviderDTO provider { get; set; }
        public StatesDTO states { get; set; }
    }

}
