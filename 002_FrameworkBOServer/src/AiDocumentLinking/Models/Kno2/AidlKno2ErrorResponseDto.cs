/*
 * Shape of an error reply read through Newtonsoft: an error code, a description, a message and a
 * map from field name to its messages, which starts empty.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.AiDocumentLinking.Models.Kno2
{
    [Serializable]
    public class AidlKno2ErrorResponseDto
    {
        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("error_description")]
        public string ErrorDescription { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("modelState")]
        public Dictionary<string, List<string>> ModelState { get; set; } = new Dictionary<string, List<string>>();
    }
}
