using System;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;

namespace AppService.Frameworks.Core.Native
{
    /// <summary>
    /// Checks a user name and password against the domain's directory.
    /// </summary>
    public static class NativeAuthentication
    {
        /// <summary>
        /// True when the credentials are valid; sid is then the account's security identifier. On failure errorMessage says why.
        /// </summary>
        public static bool Validate(string userName, string password, string domain, out SecurityIdentifier sid, out string errorMessage)
        {
            sid = null;
            errorMessage = null;
            try
            {
                using (var context = new PrincipalContext(ContextType.Domain, domain))
                {
                    if (!context.ValidateCredentials(userName, password))
                    {
                        errorMessage = "The user name or password is incorrect.";
                        return false;
                    }
                    using (var user = UserPrincipal.FindByIdentity(context, userName))
                    {
                        sid = user?.Sid;
                    }
                    return true;
                }
            }
            catch (Exception ex) when (ex is PrincipalException || ex is System.DirectoryServices.DirectoryServicesCOMException || ex is PlatformNotSupportedException || ex is NotImplementedException)
            {
                errorMessage = ex.Message;
                return false;
            }
        }
    }
}
