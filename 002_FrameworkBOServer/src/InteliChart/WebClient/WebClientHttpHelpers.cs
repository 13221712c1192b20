/*
 * Helpers for InteliChart HTTP calls: one reads a response header value, the other turns request
 * content into a JSON snapshot holding the message name, the content headers and the parsed body,
 * which the auth service keeps as the raw send.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using FrameworkBO.Server.InteliChart.Infrastructure;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.WebClient
{
    internal static class WebClientHttpHelpers
    {
        public const string ContentType = "application/json";

        public static string PullHeaderValue(HttpResponseHeaders headers, string headerName)
        {
            // An absent header gives null rather than an empty string.
            if (!headers.Contains(headerName)) { return null; }

            var values = headers.GetValues(headerName);
            // Multiple values are joined with commas, so values a and b become "a,b".
            var headerValue = string.Join(",", values);
            return headerValue;
        }

        public static string HttpContentFormatter(string messageName, HttpContent content)
        {
            var ss = new ContentDto
            {
                Name = messageName,
                Headers = BuildHeaders(content),
                Body = BuildBody(content)
            };

            return JsonConvert.SerializeObject(ss);
        }

        private static object BuildBody(HttpContent content)
        {
            // Reads the content synchronously and parses it as JSON, so the body nests as a JSON
            // object in the snapshot rather than as an escaped string.
            var readAsStringAsync = content.ReadAsByteArrayAsync();

            return
                JsonConvert.DeserializeObject(
                    Encoding.UTF8.GetString(readAsStringAsync.Result),
                    JsonSerializerHelpers.SuppressNulls);
        }

        private static object BuildHeaders(HttpContent content)
        {
            var headers = new List<HeaderDto>();
            var otherHttpHeaders = new StringBuilder();

            // Content headers are listed only when ContentLength is positive; otherwise an empty
            // string is returned, so Headers is either an array of name/values pairs or "".
            if ((content.Headers?.ContentLength ?? 0) > 0)
            {
                foreach (var i in content.Headers)
                {
                    var header = new HeaderDto
                    {
                        Name = i.Key,
                        Value = i.Value
                    };
                    headers.Add(header);
                }
            }
            else
            {
                return otherHttpHeaders.ToString();
            }

            return headers;
        }

        /// <summary>
        /// Body and Headers are typed object so they can hold a parsed JSON value and either header
        /// shape.
        /// </summary>
        private class ContentDto
        {
            public string Name { get; set; }
            public object Body { get; set; }
            public object Headers { get; set; }
        }

        private class HeaderDto
        {
            public string Name { get; set; }
            public IEnumerable<string> Value { get; set; }
        }
    }
}
