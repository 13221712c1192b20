/*
 * Holds an error reply: a message, a code kept as a string, a reference string and a help link.
 */
using FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects;

namespace FrameworkBO.WebServices.RestClients.CommonWell.JsonResponseObjects
{
    public class ErrorResponse
    {
        public string message { get; set; }
        public string code { get; set; }
        public string reference { get; set; }
        public Href help { get; set; }
    }
}
