/*
 * Result of an open-UI call, with every field a string: customer, session and visit ids, a token,
 * a plain URL and a URL with a query string, and an Error string.
 */
using System;

namespace AppService.Core.Models.Persivia
{
    public class CareTrakOpenUiResponseDto
    {
        public string CustomerUUId { get; set; }
        public string Error { get; set; }
        public string SessionUUId { get; set; }
        public string Token { get; set; }
        public string Url { get; set; }
        public string UrlWithQueryParams { get; set; }
        public string VisitUid { get; set; }
    }
}
