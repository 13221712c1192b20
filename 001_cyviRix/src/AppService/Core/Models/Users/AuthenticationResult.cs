/*
 * A result that pairs a ClaimsPrincipal with a CurrentUser; either may be null.
 */
using AppService.Core.Models.Users;

namespace AppService.Core.Models.Users
{
    public class AuthenticationResult
    {
        public System.Security.Claims.ClaimsPrincipal Principal { get; set; }
        public CurrentUser User { get; set; }
    }
}
