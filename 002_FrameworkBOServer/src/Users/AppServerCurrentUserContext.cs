using AppService.Core.Models.Users;
using AppService.Core.Services.Users;
using System;
using AppService.Core.Models.Configuration;

namespace FrameworkBO.Server.Users
{
    public class AppServerCurrentUserContext : ICurrentUserContext
    {
        private CurrentUser _currentUser;

        /// <summary>
        /// The cache partition used on the current middle-tier thread.
        /// 
        /// Note that if you use the CacheUtil, you won't need to worry about this value unless you need to set it.
        /// </summary>
        public string CacheKey { get; private set; }       

        /// <summary>
        /// Information about the current user at the start of the current call.
        /// </summary>
        public CurrentUser CurrentUser { 
            get => _currentUser; 
            set
            {
                _currentUser = value;
                // Setting the user also replaces CacheKey, and a null user clears it.
                this.CacheKey = value?.CachePartition;
            }
        }

        /// <summary>
        /// Database information of the database associated with the current user at the start of the call.
        /// </summary>
        public CustomerDatabaseConfig CurrentUserDatabaseConfig { get; private set; }

        /// <summary>
        /// Information about the server database associated with the current call.  
        /// 
        /// This can be used instead of the CurrentUser information because the CurrentUser is generally only set after authentication.  For some
        /// cases like before authentication, you can get the valid server configurations elsewhere and then set the AppServerCurrentUserContext
        /// configuration using this method.
        /// </summary>
        /// <param name="serverConfig"></param>
        /// <param name="setCacheKey">true to set the CacheKey based on the specified configuration parameter</param>
        public void SetServerDatabaseConfig(CustomerDatabaseConfig serverConfig, bool setCacheKey)
        {
            this.CurrentUserDatabaseConfig = serverConfig;

            if (setCacheKey)
            {
                // CacheKey changes only when setCacheKey is true. A null config then clears the
                // key.
                this.CacheKey = serverConfig == null ? null : GetCacheKey(serverConfig.DatabaseServerName, serverConfig.DatabaseName);
            }
        }

        /// <summary>
        /// Get a unique CacheKey based on the given database settings.
        /// </summary>
        /// <returns>The cache key as a base64 string of a 128 bit hash</returns>
        public static string GetCacheKey(string databaseServer, string databaseName)
        {
            // The separator keeps "ab"+"c" apart from "a"+"bc". The MD5 digest is 16 bytes, so the
            // key is always a 24-character Base64 string.
            var combinedString  = $"{databaseServer}|{databaseName}";
            return Convert.ToBase64String(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(combinedString)));
        }
    }
}
