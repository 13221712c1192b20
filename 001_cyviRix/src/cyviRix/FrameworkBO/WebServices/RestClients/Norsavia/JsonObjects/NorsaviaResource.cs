using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Norsavia.JsonObjects
{
    /// <summary>
    /// Request envelope sent to Norsavia. Every field is a string, so flags such as Async travel
    /// as text rather than as booleans.
    /// </summary>
    public class NorsaviaResource
    {
        public string Body { get; set; }
        public string Resource { get; set; }
        public string Method { get; set; }
        public string Action { get; set; }
        public string Async { get; set; }
        public string Environment { get; set; }
        public string Service { get; set; }
        /// <summary>
        /// Headers and QueryParams reuse the same key/value type; either list may be null when
        /// nothing was assigned.
        /// </summary>
        public List<HeaderInfo> Headers { get; set; }
        public List<HeaderInfo> QueryParams { get; set; }
    }

    /// <summary>
    /// One key/value pair, used for both a header and a query parameter.
    /// </summary>
    public class HeaderInfo
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
