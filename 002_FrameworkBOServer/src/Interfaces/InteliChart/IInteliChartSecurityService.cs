/*
 * Declares credential and subscription handling for the InteliChart portal. It parses credentials
 * from a request header, checks a username and password, creates, reads and clears stored
 * credentials, and reads or sets subscription flags. Credentials are returned as username/password
 * tuples.
 */
using cyviRix.FrameworkBO.InteliChart;
using Neo.Core;

namespace FrameworkBO.Server.Interfaces.InteliChart
{
    /// <summary>
    /// Portal credentials and subscription flags (implemented by InteliChartSecurityService).
    /// </summary>
    public interface IInteliChartSecurityService
    {
        InteliChartCredentialsDto GetCredentialsFromHeader(string header, string request, string data);
        bool IsAuthorized(string username, string password);
        (string credentialsUsername, string credentialsPassword) CreateCredentials(ObjectContext objectContext);
        (string credentialsUsername, string credentialsPassword) GetSentCredentials(ObjectContext objectContext);
        bool RequiresSubscription(ObjectContext objectContext);
        bool IsSubscribed(ObjectContext objectContext);
        bool RequiresUnsubscription(ObjectContext objectContext);
        string GetCallbackUrl(ObjectContext objectContext, string endpoint);
        void ClearCredentials(ObjectContext objectContext);
        /// <summary>
        /// SetSubscriptionUpdate and SetIsSubscribed both default value to false. Calling either
        /// one without an argument therefore sets its flag to false.
        /// </summary>
        void SetSubscriptionUpdate(ObjectContext objectContext, bool value = false);
        void SetIsSubscribed(ObjectContext objectContext, bool value = false);
        void SetSentUserNameLpp(ObjectContext objectContext, string userNameLpp);
        bool HasEmptyCredentials(ObjectContext objectContext);
    }
}
