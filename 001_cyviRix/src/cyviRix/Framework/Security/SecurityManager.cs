using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using cyviRix.Framework.Exceptions;

namespace cyviRix.Framework.Security
{
    /// <summary>
    /// The session a call runs in. A call from another server carries the caller's session as message headers
    /// (PRM_SID, PRM_UserName, PRM_SessionState: UserSID, UserName, UserPRMUid); a call inside this process uses
    /// the process's own user.
    /// </summary>
    public static class SecurityManager
    {
        private const string LocalSessionId = "local";

        /// <summary>The id of the session of the current call (the WCF session, or this process's own).</summary>
        public static string GetRemoteSessionId()
        {
            return OperationContext.Current?.SessionId ?? LocalSessionId;
        }

        /// <summary>The session's values (UserSID, UserName, UserPRMUid), to pass on to another server.</summary>
        public static Dictionary<string, string> GetSessionState(string sessionId)
        {
            Dictionary<string, string> incoming = IncomingSessionState();
            if (incoming != null && sessionId != LocalSessionId)
            {
                return incoming;
            }
            return new Dictionary<string, string>
            {
                { "UserSID", string.Empty },
                { "UserName", Thread.CurrentPrincipal?.Identity?.Name is string name && name.Length > 0 ? name : Environment.UserDomainName + "\\" + Environment.UserName },
                { "UserPRMUid", Guid.Empty.ToString() }
            };
        }

        /// <summary>The product user (UserPRM) of the current session; Guid.Empty when it isn't known.</summary>
        public static Guid GetSessionUserPRMUid()
        {
            Dictionary<string, string> state = GetSessionState(GetRemoteSessionId());
            Guid uid;
            return state.TryGetValue("UserPRMUid", out string text) && Guid.TryParse(text, out uid) ? uid : Guid.Empty;
        }

        /// <summary>Throws NotAuthenticatedException when a remote call came without the caller's session.</summary>
        public static void VerifyAuthenticated()
        {
            OperationContext operation = OperationContext.Current;
            if (operation == null)
            {
                return;
            }
            bool secured = operation.ServiceSecurityContext != null && !operation.ServiceSecurityContext.IsAnonymous;
            if (!secured && operation.IncomingMessageHeaders.FindHeader("PRM_UserName", string.Empty) < 0)
            {
                throw new NotAuthenticatedException("The call carries no authenticated session.");
            }
        }

        private static Dictionary<string, string> IncomingSessionState()
        {
            OperationContext operation = OperationContext.Current;
            if (operation == null || operation.IncomingMessageHeaders.FindHeader("PRM_SessionState", string.Empty) < 0)
            {
                return null;
            }
            return operation.IncomingMessageHeaders.GetHeader<Dictionary<string, string>>("PRM_SessionState", string.Empty);
        }
    }
}
