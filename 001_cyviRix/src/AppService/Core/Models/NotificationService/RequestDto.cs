/*
 * Describes one call to the notification service: the target service, resource and method, the
 * body, headers and query parameters, and the patient, client and phone details.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.NotificationService
{
    public class RequestDto
    {
        public bool Async { get; set; }
        public string Body { get; set; }
        public string ClientId { get; set; }
        public string Enviroment { get; set; }
        /// <summary>
        /// Headers and QueryParams are lists of pairs rather than dictionaries, so a key may
        /// repeat.
        /// </summary>
        public List<KeyValuePair<string, string>> Headers { get; set; }
        public string Method { get; set; }
        public string NorsaviaClientId { get; set; }
        public string NorsaviaId { get; set; }
        public string PatientUid { get; set; }
        public string PhoneNumber { get; set; }
        public List<KeyValuePair<string, string>> QueryParams { get; set; }
        public string Resource { get; set; }
        public string Service { get; set; }
    }
}
