/*
 * Holds an auth token obtained through the API wrapper. InitializeAsync fetches a token only when
 * none is held. DisposeAsync logs the token out and clears it, so a later InitializeAsync fetches
 * a fresh one.
 */
using System.Threading.Tasks;
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Interfaces;
using log4net;

namespace FrameworkBO.Server.Connect.Providers.VALVIVEX
{
    public class ValvivexAuthToken : IValvivexAuthToken
    {
        private IValvivexConnectApiWrapper _apiWrapper;
        private string _authToken;

        public ValvivexAuthToken()
        {
        }

        public string Token { get { return _authToken; } }
        /// <summary>
        /// Any non-null value counts, including an empty string: an empty token is kept, and
        /// InitializeAsync neither refetches it nor reports success.
        /// </summary>
        public bool IsIntialized { get { return _authToken != null; } }

        public async Task<bool> InitializeAsync(IValvivexConnectApiWrapper apiWrapper)
        {
            _apiWrapper = apiWrapper;

            if (!IsIntialized)
            {
                _authToken = await _apiWrapper.GetAuthToken();
            }

            // Returns true when a token was obtained.
            return !string.IsNullOrEmpty(_authToken);
        }

        public async Task<bool> DisposeAsync()
        {
            // Never initialized, so there is no wrapper to log out through. Both paths report
            // true.
            if (_apiWrapper == null)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(_authToken))
            {
                await _apiWrapper.GetLogout(_authToken);
                _authToken = null;
            }

            return true;
        }
    }
}
