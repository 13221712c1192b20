/*
 * Error body shape returned by the PointClickCare API, also built locally to hold one message;
 * callers read the first entry's message or detail.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.PointClickCare.DTO
{
    public class PCCErrorDetail
    {
        public string id { get; set; }
        public string code { get; set; }
        public string status { get; set; }
        public string title { get; set; }
        public string message { get; set; }
        public string detail { get; set; }
    }

    public class PCCErrorDetails
    {
        public List<PCCErrorDetail> errors { get; set; }
    }
}
