/*
 * Result of an open-UI call: the session identifiers, the URL and token to open, and error text.
 */
namespace cyviRix.FrameworkBO.Services.Cdsm.Models
{
    public class CdsmOpenUiResponse
    {
        public string CustomerUUId { get; set; }
        public string SessionUUId { get; set; }
        public string Url { get; set; }
        public string Token { get; set; }
        public string Error { get; set; }
    }
}
