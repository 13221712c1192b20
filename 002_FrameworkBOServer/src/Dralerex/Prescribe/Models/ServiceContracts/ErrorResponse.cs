/*
 * Error details returned to a caller, with an identifier, message and random ID. Type, HTTP status
 * and the cancellation flag may each be left null.
 */
using System.Net;

namespace Dralerex.Prescribe.Models.ServiceContracts
{
    public class ErrorResponse
    {
        public ErrorType? Type { get; set; }

        public string Identifier { get; set; }

        public string Message { get; set; }

        public string RandomId { get; set; }

        public HttpStatusCode? Status { get; set; }

        public bool? IsRequestCanceled { get; set; }
    }
}
