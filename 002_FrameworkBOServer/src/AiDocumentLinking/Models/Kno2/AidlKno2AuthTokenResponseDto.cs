/*
 * Maps a token reply to properties through Newtonsoft JsonProperty names, including the dotted
 * .issued and .expires keys; Clone makes an independent copy for holders that must not share one
 * instance.
 */
using Newtonsoft.Json;
using System;

namespace FrameworkBO.Server.AiDocumentLinking.Models.Kno2
{
    [Serializable]
    public class AidlKno2AuthTokenResponseDto
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// An absent key leaves this at 0.
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("refreshtokenlifetime")]
        public string RefreshTokenLifetime { get; set; }

        /// <summary>
        /// Both timestamps stay strings, so no date parsing happens during deserialization.
        /// </summary>
        [JsonProperty(".issued")]
        public string Issued { get; set; }

        [JsonProperty(".expires")]
        public string Expires { get; set; }


        /// <summary>
        /// Copies each field one by one; since all are strings or an int, the copy shares nothing
        /// mutable with the source.
        /// </summary>
        public AidlKno2AuthTokenResponseDto Clone()
        {
            return new AidlKno2AuthTokenResponseDto
            {
                AccessToken = AccessToken,
                RefreshToken = RefreshToken,
                ExpiresIn = ExpiresIn,
                TokenType = TokenType,
                RefreshTokenLifetime = RefreshTokenLifetime,
                Issued = Issued,
                Expires = Expires
            };
        }
    }

}
