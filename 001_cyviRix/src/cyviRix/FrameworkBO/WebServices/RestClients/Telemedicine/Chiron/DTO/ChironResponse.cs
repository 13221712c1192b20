/*
 * Generic result wrapper that pairs the HTTP outcome with typed data or error details.
 */
using System.Net;
using System.Net.Http.Headers;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO
{
    public class ChironResponse<T>
    {
        public bool hasError { get; set; }
        public System.Net.Http.HttpResponseMessage responseMessage { get; set; }
        public HttpStatusCode statusCode { get; set; }
        public T data { get; set; }//generic typed results
        public ChironErrorDetails errorDetails { get; set; }
        public ChironResponse()
        {
            // A new response counts as failed until hasError is set false; the payment job reads
            // data only then.
            this.hasError = true;
        }
    }

}
