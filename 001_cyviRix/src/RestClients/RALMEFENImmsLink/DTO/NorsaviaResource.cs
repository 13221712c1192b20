/*
 * A plain data holder whose properties are all strings except Headers, a list of HeaderInfo pairs.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace RestClients.RALMEFENImmsLink.DTO
{
    public class NorsaviaResource
    {
        public string Body { get; set; }
        public string Resource { get; set; }
        public string Method { get; set; }
        public string Action { get; set; }
        /// <summary>
        /// Kept as a string, not a bool.
        /// </summary>
        public string Async { get; set; }
        public string Environment { get; set; }
        public string Service { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until something assigns it.
        /// </summary>
        public List<HeaderInfo> Headers { get; set; }
    }
}
