/*
 * Request shape for subscribing a callback URL, with basic-authentication username and password
 * held as plain strings.
 */
using System.Net.Http;
using System.ComponentModel.DataAnnotations;
using AppService.Core;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class BasicAuthenticationSecurity
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
    public class SubscribeDocumentRequestDto : VendorIdBase
    {
        public string CallbackUrl { get; set; }
        /// <summary>
        /// Typed as AuthenticationCredentials; BasicAuthenticationSecurity has the same two members
        /// but is a separate, unrelated type.
        /// </summary>
        public AuthenticationCredentials BasicAuthentication { get; set; }
    }
    public class AuthenticationCredentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
