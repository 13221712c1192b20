/*
 * Pairs a token reply with the time it was fetched and exposes the access token directly.
 */
namespace FrameworkBO.Server.AiDocumentLinking.Models.Kno2
{
    public class AidlKno2AuthorizationTokenData
    {
        public AidlKno2AuthTokenResponseDto AuthTokenResponseDto { get; set; } = new AidlKno2AuthTokenResponseDto();
        /// <summary>
        /// Reads through the wrapped DTO, so it throws if AuthTokenResponseDto has been set to
        /// null.
        /// </summary>
        public string AccessToken => AuthTokenResponseDto.AccessToken;
        public System.DateTime? AuthorizationTokenFetched { get; set; }


        /// <summary>
        /// Copy constructor that shares the source's token DTO reference rather than copying it; a
        /// null source leaves the defaults in place.
        /// </summary>
        public AidlKno2AuthorizationTokenData(AidlKno2AuthorizationTokenData authorizationTokenData)
        {
            if (authorizationTokenData == null)
                return;

            AuthorizationTokenFetched = authorizationTokenData.AuthorizationTokenFetched;
            AuthTokenResponseDto = authorizationTokenData.AuthTokenResponseDto;
        }
        public AidlKno2AuthorizationTokenData()
        {
        }

        /// <summary>
        /// Unlike the copy constructor this clones the token DTO, and it keeps null when the DTO is
        /// null.
        /// </summary>
        public AidlKno2AuthorizationTokenData Clone()
        {
            return new AidlKno2AuthorizationTokenData
            {
                AuthorizationTokenFetched = AuthorizationTokenFetched,
                AuthTokenResponseDto = AuthTokenResponseDto?.Clone()
            };
        }
    }
}
