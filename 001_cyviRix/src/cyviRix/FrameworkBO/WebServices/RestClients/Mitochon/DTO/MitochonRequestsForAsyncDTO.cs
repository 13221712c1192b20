/*
 * Shapes an asynchronous offer exchange. AsyncProviderInputDTO wraps an AsyncOfferRequestDTO under
 * the name provider_input. That request carries K16 and a list of state license entries, and
 * MitochonAsynchOfferResponseDTO holds the returned status, orders URL and details.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Mitochon.DTO
{
    public class MitochonAsynchOfferResponseDTO
    {
        public string Status { get; set; }
        public string OrdersUrl { get; set; }
        public string Details { get; set; }
    }
    public class AsyncOfferRequestDTO
    {
        public string K16 { get; set; }

        public List<AsyncK25> K25 { get; set; }
    }

    public class AsyncK25
    {
        public string StateLicenseState { get; set; }
        public string StateLicenseNumber { get; set; }
    }

    public class AsyncProviderInputDTO
    {
        public AsyncOfferRequestDTO provider_input { get; set; }
    }
}
