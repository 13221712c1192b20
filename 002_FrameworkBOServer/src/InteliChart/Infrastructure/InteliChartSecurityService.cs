/*
 * Handles Basic-auth credentials for the callback integration, kept in ListProductParameter rows.
 * CreateCredentials generates a random username prefix and password, stores both encrypted with
 * Phrase and records the plain username it sends. GetSentCredentials reads them back, and
 * IsAuthorized decrypts the stored pair to check values parsed by GetCredentialsFromHeader.
 * RequiresSubscription runs ordered checks over those rows, the client id, the base URL and the
 * password's age. Methods that take an ObjectContext only change parameter objects and never save
 * it, so their changes persist through the caller's save.
 */
using FrameworkBO.Util;
using FrameworkBO.Server.Interfaces.InteliChart;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.InteliChart;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;
using Neo.Extensions;
using System;
using System.Text;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public class InteliChartSecurityService : IInteliChartSecurityService
    {
        /// <summary>
        /// Key for every StringCipher call here; stored values decrypt correctly only with the same
        /// phrase they were encrypted under.
        /// </summary>
        private const string Phrase = "<encryption-phrase>";
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IMobileUtil _mobileUtil;
        private readonly IInteliChartLogger _logger;
        private readonly IInteliChartIcMessageLogger _inteliChartIcMessageLogger;

        public InteliChartSecurityService(IAppServerDbContext dbContextProvider, IMobileUtil mobileUtil,
            IInteliChartLogger logger, IInteliChartIcMessageLogger inteliChartIcMessageLogger)
        {
            _dbContextProvider = dbContextProvider;
            _mobileUtil = mobileUtil;
            _logger = logger;
            _inteliChartIcMessageLogger = inteliChartIcMessageLogger;
        }

        /// <summary>
        /// Returns null when the header lacks "Basic", when the decoded text doesn't split into
        /// exactly two parts on ':', or when the username doesn't split into exactly two parts on
        /// '.'. Example: Basic with the Base64 of "ab12.client1:pw" gives Username "ab12", ClientId
        /// "client1" and Password "pw".
        /// </summary>
        public InteliChartCredentialsDto GetCredentialsFromHeader(string header, string request, string data)
        {
            _logger.Instance().Debug("Getting credentials from header");
            _logger.Instance().Debug($"Request is {request}");
            _logger.Instance().Debug($"Data is {data}");
            // Must contain Basic
            if (!header.Contains("Basic"))
            {
                return null;
            }

            // Extract encoded credentials from header
            var encodedUsernamePassword = header.Substring("Basic ".Length).Trim();
            // Extract decoded and split username and password
            var basicAuthCredentials = Encoding.UTF8.GetString(Convert.FromBase64String(encodedUsernamePassword)).Split(':');

            // If no username or password found
            if (basicAuthCredentials.Length != 2)
            {
                // A password containing ':' splits into extra parts and is rejected here. Base64
                // that doesn't decode makes Convert.FromBase64String throw a FormatException
                // rather than return null.
                return null;
            }

            var username = basicAuthCredentials[0];
            var password = basicAuthCredentials[1];

            // Username must have a username and client Id
            var usernameClientId = username.Split('.');

            // No client Id in username
            if (usernameClientId.Length != 2)
            {
                // Names like "ab12" or "a.b.c" fail, because exactly one dot must separate the
                // name from the client id.
                return null;
            }

            // Return credentials
            return new InteliChartCredentialsDto
            {
                ClientId = usernameClientId[1],
                Password = password,
                Username = usernameClientId[0]
            };
        }

        /// <summary>
        /// Both stored values must exist and decrypt to exact, case-sensitive matches. The stored
        /// username is only the random prefix from CreateCredentials, so callers pass the Username
        /// part parsed from the header, without the client id.
        /// </summary>
        public bool IsAuthorized(string username, string password)
        {
            // Grab expected credentials
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("InteliChartSecurityService.IsAuthorized"))
            {
                var userNameValue = objectContext.GetObject<ListProductParameter>(SystemGuid.IntelichartUsernameUid);
                var passwordValue = objectContext.GetObject<ListProductParameter>(SystemGuid.IntelichartPasswordUid);
                if (userNameValue is null || userNameValue.StringValue is null || passwordValue is null || passwordValue.StringValue is null
                    || username == null || password == null)
                {
                    // Missing rows or null inputs deny access instead of throwing.
                    return false;
                }

                var expectedUsername = StringCipher.Decrypt(userNameValue.StringValue, Phrase);
                var expectedPassword = StringCipher.Decrypt(passwordValue.StringValue, Phrase);

                return username == expectedUsername && password == expectedPassword;
            }
        }

        /// <summary>
        /// First refreshes the client id and sent base URL rows from the mobile util, then
        /// generates and stores new credentials. Example: if the Base64 of the new Guid starts
        /// "q3Xz8vLm", the username is "q3Xz8vLm." followed by the client id. Only "q3Xz8vLm" is
        /// encrypted into the username row, while the full name goes to the sent-name row. Returns
        /// the plain pair for sending.
        /// </summary>
        public (string credentialsUsername, string credentialsPassword) CreateCredentials(ObjectContext objectContext)
        {
            // Get the Client Id
            var clientIdValue = objectContext.GetObject<ListProductParameter>(SystemGuid.IntelichartClientIdUid);
            clientIdValue.StringValue = _mobileUtil.GetClientId(objectContext);

            var baseUlrValue = objectContext.GetObject<ListProductParameter>(SystemGuid.InteliChartSentBaseUrl);
            baseUlrValue.StringValue = _mobileUtil.GetAppServerBaseUrl(clientIdValue.StringValue);

            // Set Username
            var userNameValue = objectContext.GetObject<ListProductParameter>(SystemGuid.IntelichartUsernameUid);
            var passwordValue = objectContext.GetObject<ListProductParameter>(SystemGuid.IntelichartPasswordUid);

            // Log error if base URL fails to save
            if (string.IsNullOrEmpty(baseUlrValue.StringValue))
            {
                // An empty base URL is only logged, with status 400 and category Delegate;
                // credential creation continues regardless.
                _inteliChartIcMessageLogger.WriteTo_IcMessageLog(new CreateMessageLogParameters
                {
                    DiagnosticMessage = "Relay URL unable to be set. Please enable the relay.",
                    CallsLeftPerMinute = 0,
                    HttpStatusCode = 400,
                    MessageCategory = "Delegate",
                    MessageName = "Subscribe",
                    RawReturn = "",
                    RawSend = "",
                    SentDateTime = DateTime.UtcNow,
                    RepliedDateTime = DateTime.Now
                });
            }

            // Create Username
            var passwordStr = Convert.ToBase64String(Guid.NewGuid().ToByteArray())
                .Replace("=", "").Replace("/", "").Substring(0, 8);
            // '=' and '/' are stripped before the first eight characters are taken; '+' can
            // remain.
            var username = passwordStr + "." + clientIdValue.StringValue;
            var usernameHashed = StringCipher.Encrypt(passwordStr, Phrase);

            // Create Password
            var password =
                Convert.ToBase64String(Guid.NewGuid().ToByteArray())
                    .Replace("=", "")
                    .Replace("/", "");
            // The password is the whole stripped Base64 of a new Guid, at most 22 characters. Only
            // its encrypted form is stored.
            var passwordHashed = StringCipher.Encrypt(password, Phrase);

            // Set LPPs
            userNameValue.StringValue = usernameHashed;
            passwordValue.StringValue = passwordHashed;
            // The full plain username is kept so GetSentCredentials can return exactly what was
            // sent.
            SetSentUserNameLpp(objectContext, username);

            return (username, password);
        }

        /// <summary>
        /// The username comes back plain from the sent-name row and the password is decrypted. An
        /// empty stored password throws, but the username row is not checked.
        /// </summary>
        public (string credentialsUsername, string credentialsPassword) GetSentCredentials(ObjectContext objectContext)
        {
            var userName = objectContext.GetObject<ListProductParameter>(SystemGuid.InteliChartSentNameUid);
            var passwordValue = objectContext.GetObject<ListProductParameter>(SystemGuid.IntelichartPasswordUid);

            if (string.IsNullOrEmpty(passwordValue.StringValue))
            {
                throw new Exception("IC Password not set");
            }

            var password = StringCipher.Decrypt(passwordValue.StringValue, Phrase);
            return (userName.StringValue, password);
        }

        /// <summary>
        /// Order matters: not being subscribed returns false before any other check. After that,
        /// empty credentials, the update flag, a changed client id, a changed base URL or expired
        /// credentials each return true. Unlike CreateCredentials and GetCallbackUrl, this writes
        /// nothing.
        /// </summary>
        public bool RequiresSubscription(ObjectContext objectContext)
        {
            // Check if they are subscribed
            if (!IsSubscribed(objectContext))
            {
                return false;
            }

            if (HasEmptyCredentials(objectContext))
            {
                return true;
            }

            if (RequiresUpdate(objectContext))
            {
                return true;
            }

            // The current client id, compared below with the value last written into the client id
            // row.
            var clientId = _mobileUtil.GetClientId(objectContext);

            var clientIdLpp = objectContext.GetObject<ListProductParameter>(SystemGuid.IntelichartClientIdUid);
            if (HasClientIdChanged(clientId, clientIdLpp)) return true;

            if (HasAppServerBaseUrlChanged(objectContext, clientId)) return true;

            if (HasCredentialsExpired(objectContext)) return true;
            return false;
        }

        public bool IsSubscribed(ObjectContext objectContext)
        {
            var isSubscribedValue = ListProductParameter.GetBoolValueWithDefault(objectContext, "InteliChart.IsSubscribed");
            if (!isSubscribedValue) _logger.Instance().Info("RequiresSubscription: Not subscribed");
            return isSubscribedValue;
        }

        private bool RequiresUpdate(ObjectContext objectContext)
        {
            var requiresUpdateValue = ListProductParameter.GetBoolValueWithDefault(objectContext, "InteliChart.RequiresSubscribeUpdate");
            if (requiresUpdateValue) _logger.Instance().Info("RequiresSubscription: Requires update");
            return requiresUpdateValue;
        }

        private bool HasClientIdChanged(string clientId, ListProductParameter lpp)
        {
            // A missing row counts as changed unless the current client id is also null.
            var hasChanged = clientId != lpp?.StringValue;
            if (hasChanged)
                _logger.Instance().Info($"RequiresSubscription: Client Id Changed - Current Value: {clientId} | LPP Value: {lpp?.StringValue}");
            return hasChanged;
        }

        private bool HasAppServerBaseUrlChanged(ObjectContext objectContext, string clientId)
        {
            // Check saved app server url vs. base URL
            var sentBaseUrlLpp = objectContext.GetObject<ListProductParameter>(SystemGuid.InteliChartSentBaseUrl);
            var baseUrl = _mobileUtil.GetAppServerBaseUrl(clientId);
            // Compared with the URL that CreateCredentials stored. A missing row against a
            // non-null URL counts as changed.
            var hasChanged = baseUrl != sentBaseUrlLpp?.StringValue;
            if (hasChanged) _logger.Instance().Info($"RequiresSubscription: Base URL changed from {sentBaseUrlLpp?.StringValue} to {baseUrl}");
            return hasChanged;
        }

        private bool HasCredentialsExpired(ObjectContext objectContext)
        {
            // Credentials expire after the configured reset period, 90 days by default
            var password = objectContext.GetObject<ListProductParameter>(SystemGuid.IntelichartPasswordUid);
            var credentialsResetPeriod = objectContext.GetObject<ListProductParameter>(SystemGuid.InteliChartCredentialResetPeriod);

            var daysBeforeCredentialReset = 90; // set to default
            // Zero means unset. A negative period is used as is and makes any dated password count
            // as expired.
            if (credentialsResetPeriod.IntegerValue != 0)
            {
                daysBeforeCredentialReset = credentialsResetPeriod.IntegerValue;
            }

            var appServerUserIntervalTime = TimeSpan.FromDays(daysBeforeCredentialReset);
            // Measured in local time from the password row's LastModifiedDate. It is null when
            // that row is missing, which counts as not expired. Example: a period of 30 and a
            // password modified 31 days ago gives 31 > 30, so expired.
            var timeSinceLastUpdated = DateTime.Now - password?.LastModifiedDate;
            var credentialsHasExpired = (timeSinceLastUpdated is { } && timeSinceLastUpdated > appServerUserIntervalTime);
            if (credentialsHasExpired) _logger.Instance().Info($"Requires Subscription: Credentials Expired {password?.LastModifiedDate:f}");
            return credentialsHasExpired;
        }

        /// <summary>
        /// True only when the client is not subscribed but the update flag is still set.
        /// ClearCredentials resets that flag, so after clearing this returns false.
        /// </summary>
        public bool RequiresUnsubscription(ObjectContext objectContext)
        {
            // Check if we subscribed us
            // Check if requires sub update
            var isSubscribed = ListProductParameter.GetBoolValueWithDefault(objectContext, "InteliChart.IsSubscribed");
            var requiresUpdate = ListProductParameter.GetBoolValueWithDefault(objectContext, "InteliChart.RequiresSubscribeUpdate");
            return !isSubscribed && requiresUpdate;
        }

        public string GetCallbackUrl(ObjectContext objectContext, string endpoint)
        {
            var clientIdValue = objectContext.GetObject<ListProductParameter>(SystemGuid.IntelichartClientIdUid);
            clientIdValue.StringValue = _mobileUtil.GetClientId(objectContext);

            var uri = clientIdValue.StringValue.Contains("testt")
                ? "http://localhost:4200/"
                : _mobileUtil.GetAppServerBaseUrl(clientIdValue.StringValue);

            return string.IsNullOrEmpty(uri) ? string.Empty : $"{uri}api/v1/intelichart/callback/{endpoint}";
        }

        /// <summary>
        /// Nulls the username, password, client id, sent base URL and sent-name rows and resets the
        /// update flag. IsSubscribed is left as is, so a subscribed client then gets true from
        /// RequiresSubscription because the credentials are empty.
        /// </summary>
        public void ClearCredentials(ObjectContext objectContext)
        {
            var userNameValue = objectContext.GetObject<ListProductParameter>(SystemGuid.IntelichartUsernameUid);
            var passwordValue = objectContext.GetObject<ListProductParameter>(SystemGuid.IntelichartPasswordUid);
            var clientIdValue = objectContext.GetObject<ListProductParameter>(SystemGuid.IntelichartClientIdUid);
            var sentBaseUrlLpp = objectContext.GetObject<ListProductParameter>(SystemGuid.InteliChartSentBaseUrl);

            userNameValue.StringValue = null;
            passwordValue.StringValue = null;
            clientIdValue.StringValue = null;
            sentBaseUrlLpp.StringValue = null;

            SetSentUserNameLpp(objectContext, null);
            SetSubscriptionUpdate(objectContext, false);
        }

        /// <summary>
        /// Omitting value clears the flag.
        /// </summary>
        public void SetSubscriptionUpdate(ObjectContext objectContext, bool value = false)
        {
            var requiresSubscriptionLpp = objectContext.GetObject<ListProductParameter>(SystemGuid.InteliChartRequiresSubscribeUpdate);
            requiresSubscriptionLpp.BoolValue = value;
        }

        /// <summary>
        /// Omitting value marks the client unsubscribed.
        /// </summary>
        public void SetIsSubscribed(ObjectContext objectContext, bool value = false)
        {
            var requiresSubscriptionLpp = objectContext.GetObject<ListProductParameter>(SystemGuid.InteliChartIsSubscribedUid);
            requiresSubscriptionLpp.BoolValue = value;
        }

        public void SetSentUserNameLpp(ObjectContext objectContext, string userNameLpp)
        {
            var sentUserNameLpp = objectContext.GetObject<ListProductParameter>(SystemGuid.InteliChartSentNameUid);
            sentUserNameLpp.StringValue = userNameLpp;
        }

        /// <summary>
        /// Whitespace-only values and missing rows both count as empty.
        /// </summary>
        public bool HasEmptyCredentials(ObjectContext objectContext)
        {
            var userName = objectContext.GetObject<ListProductParameter>(SystemGuid.IntelichartUsernameUid);
            var password = objectContext.GetObject<ListProductParameter>(SystemGuid.IntelichartPasswordUid);

            if (string.IsNullOrWhiteSpace(userName?.StringValue) || string.IsNullOrWhiteSpace(password?.StringValue))
            {
                return true;
            }

            return false;
        }
    }
}
