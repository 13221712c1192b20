/*
 * Holds a token string and the time it was fetched, with a copy constructor for taking an
 * independent copy.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class IcAuthorizationTokenData
    {
        /// <summary>
        /// Copies both values from the source. A null source gives an object with both values null,
        /// the same as the empty constructor.
        /// </summary>
        public IcAuthorizationTokenData(IcAuthorizationTokenData authorizationTokenData)
        {
            if (authorizationTokenData == null)
            {
                return;
            }

            AuthorizationTokenFetched = authorizationTokenData.AuthorizationTokenFetched;
            AuthorizationToken = authorizationTokenData.AuthorizationToken;
        }

        public IcAuthorizationTokenData()
        {
        }

        public DateTime? AuthorizationTokenFetched { get; set; }

        public string AuthorizationToken { get; set; }
    }
}
