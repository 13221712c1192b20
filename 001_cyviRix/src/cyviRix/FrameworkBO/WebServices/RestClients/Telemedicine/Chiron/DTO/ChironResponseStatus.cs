/*
 * Paging links and an error structure that pair with an HTTP status code.
 */
using System.Collections.Generic;
using System.Net;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO
{
    public class ChironPageLink
    {
        public string previous;
        public string next;
    }

    /// <summary>
    /// Has the same fields as ChironErrorDetail.
    /// </summary>
    public class ChironErrorItem
    {
        public string type { get; set; }
        public string param { get; set; }
        public string message { get; set; }
    }

    public class ChironErrorDescr
    {
        public List<ChironErrorItem> errors;
    }

    public class ChironResponseStatus
    {
        /// <summary>
        /// codeDescr gives the text beside this code, and err gives the error list.
        /// </summary>
        public HttpStatusCode code { get; set; }

        public string codeDescr { get; set; }

        public ChironErrorDescr err;
    }
}
