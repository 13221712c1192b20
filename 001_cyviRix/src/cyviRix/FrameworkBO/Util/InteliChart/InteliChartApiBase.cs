/*
 * Base for every InteliChart message. Subclasses supply the endpoint path, category, name, object
 * id and diagnostic text. The JsonIgnore fields record transmission outcome, timing, raw payloads
 * and remaining per-minute call allowance outside the serialized body.
 */
using System;
using System.Net;

using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    public abstract class InteliChartApiBase
    {
        [JsonIgnore]
        public bool SuccesfullyTransmitted;
        [JsonIgnore]
        public HttpStatusCode? StatusCode;
        [JsonIgnore]
        public DateTime? SentDateTime;
        [JsonIgnore]
        public DateTime? RepliedDateTime;
        [JsonIgnore]
        public string RawSend;
        [JsonIgnore]
        public string RawReturn;
        [JsonIgnore]
        public int? CallsLeftPerMinute;

        /// <summary>
        /// Omits null fields from the JSON, so unset optional strings, arrays and nullable values
        /// are not sent at all.
        /// </summary>
        static readonly JsonSerializerSettings supressNulls
            = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
            };


        public abstract Guid? MessageObjectId();

        public abstract string WebApiDirectory();

        public abstract string MessageCategory();

        public abstract string MessageName();

        public abstract string DiagnosticMessage();

        /// <summary>
        /// Serializes the given package, not necessarily this instance, indented and with nulls
        /// omitted; the JsonIgnore fields never appear.
        /// </summary>
        public string JsonSerializeObject(InteliChartApiBase package)
        {
            var json = JsonConvert.SerializeObject(package, Formatting.Indented, supressNulls);
            return json;
        }
    }
}
