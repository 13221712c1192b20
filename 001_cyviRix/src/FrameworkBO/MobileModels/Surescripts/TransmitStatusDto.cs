namespace AppService.Core.Models.Surescripts
{
    /// <summary>
    /// Transmission outcome for a request. RequestError and DenyStatus describe failed or denied
    /// requests, and ResponseXml holds the raw reply.
    /// </summary>
    public class TransmitStatusDto
    {
        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public string Response { get; set; }

        public string RequestError { get; set; }

        public string DenyStatus { get; set; }

        public string ResponseXml { get; set; }
    }
}
