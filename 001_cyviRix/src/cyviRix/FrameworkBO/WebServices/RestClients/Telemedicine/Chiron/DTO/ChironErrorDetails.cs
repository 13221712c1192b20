/*
 * Error shapes: a list of entries, each giving a type, a param and a message.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO
{
    public class ChironErrorDetail
    {
        public string type { get; set; }
        public string param { get; set; }
        public string message { get; set; }
    }

    public class ChironErrorDetails
    {
        public List<ChironErrorDetail> errors { get; set; }
    }
}
