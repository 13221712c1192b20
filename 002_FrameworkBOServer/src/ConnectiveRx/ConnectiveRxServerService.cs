/*
 * Fetches HTML login content for the current user's provider record from an external service
 * configured through product parameters. GetConnectiveRxLoginContent first reads the target URL.
 * It then builds a POST whose body is an XML template with placeholder tokens replaced by the
 * provider's NPI, state, zip and specialty, and whose Cookie header comes from another parameter.
 * The request is sent synchronously. A successful body is decoded and parsed, its BRIEF_HTML text
 * is base64-encoded, and it is returned with a display duration. Most failures become a Failure
 * result carrying a formatted message. Each parameter getter either opens its own object context
 * or shares the one used for request building.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Xml.Linq;
using Neo.Core;
using Neo.Framework;
using AppService.Core.Models.HomeDashboard;
using AppService.Core.Services.Users;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces;
using cyviRix.Framework;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using log4net;
using FrameworkInterfaces = cyviRix.FrameworkBO.Interfaces;
using cyviRix.Framework.Xml;
using cyviRix.Framework.Util;

namespace FrameworkBO.Server.ConnectiveRx
{
    public class ConnectiveRxServerService : IConnectiveRxServerService
    {
        private ICurrentUserContext _currentUserContext;
        private FrameworkInterfaces.IAppServerDbContext _dbContextProvider;
        /// <summary>
        /// Request failures are written at Debug level only when Debug is enabled, while response
        /// parse failures are always written at Error.
        /// </summary>
        protected ILog _logger = Logging.MyLogger;

        /// <summary>
        /// Names of product parameters looked up in the database, one setting per name.
        /// </summary>
        public readonly string _loginContentRequestUrl_ParameterName = "ConnectiveRX.LoginContentRequest.Url";
        public readonly string _loginContentRequestCookie_ParameterName = "ConnectiveRX.LoginContentRequest.Cookie";
        public readonly string _loginContentRequestDisplayDuration_ParameterName = "ConnectiveRX.LoginContentRequest.DisplayDurationSeconds";
        public readonly string _loginContentRequestDisableDisplay_ParameterName = "ConnectiveRX.LoginContentRequest.DisableDisplay";
        public readonly string _loginContentRequestXmlTemplate_ParameterName = "ConnectiveRX.LoginContentRequest.XMLRequestTemplate";

        /// <summary>
        /// Tokens searched for in the XML template. String.Replace swaps every occurrence, and a
        /// token that is absent from the template has no effect.
        /// </summary>
        public readonly string _replacementParameter_Id = "##PRACTITIONERID##";
        public readonly string _replacementParameter_State = "##PRACTITIONERSTATE##";
        public readonly string _replacementParameter_Zip = "##PRACTITIONERZIPCODE##";
        public readonly string _replacementParameter_SpecialtyCode = "##PRACTITIONERSPECIALTY##";

        public ConnectiveRxServerService(FrameworkInterfaces.IAppServerDbContext dbContextProvider, ICurrentUserContext currentUserContext)
        {
            _dbContextProvider = dbContextProvider;
            _currentUserContext = currentUserContext;
        }

        /// <summary>
        /// Opens its own context. It runs before the try block in GetConnectiveRxLoginContent, so
        /// an exception here propagates to the caller instead of becoming a Failure result.
        /// </summary>
        private string GetLoginContentRequestUrl()
        {
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("ConnectiveRXService.GetLoginContentRequestUrl", null))
            {
                return ListProductParameter.GetParameterValue<string>(objectContext, _loginContentRequestUrl_ParameterName);
            };
        }
        private string GetLoginContentRequestCookie(ObjectContext objectContext)
        {
            return ListProductParameter.GetParameterValue<string>(objectContext, _loginContentRequestCookie_ParameterName);
        }
        /// <summary>
        /// The duration parameter is read as an int in its own context, and only after a successful
        /// response has been parsed.
        /// </summary>
        private int GetLoginContentDisplayDurationSeconds()
        {
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("ConnectiveRXService.GetLoginContentDisplayDuration", null))
            {
                return ListProductParameter.GetParameterValue<int>(objectContext, _loginContentRequestDisplayDuration_ParameterName);
            };
        }
        /// <summary>
        /// Public read of the disable flag in its own context. Nothing in this class checks the
        /// flag before sending the request.
        /// </summary>
        public bool GetLoginContentDisplayDisable()
        {
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("ConnectiveRXService.GetLoginContentDisplayDisable", null))
            {
                return ListProductParameter.GetParameterValue<bool>(objectContext, _loginContentRequestDisableDisplay_ParameterName);
            };
        }
        private string GetRequestXmlTemplate(ObjectContext objectContext)
        {
            return ListProductParameter.GetParameterValue<string>(objectContext, _loginContentRequestXmlTemplate_ParameterName);
        }
        /// <summary>
        /// The template is read first and then filled in, all within the caller's context.
        /// </summary>
        private string BuildXmlRequest(ObjectContext objectContext, Provider provider)
        {
            string request = GetRequestXmlTemplate(objectContext);
            return ReplaceParameters(objectContext, request, provider);
        }
        /// <summary>
        /// Replacements run in a fixed order: NPI, state, zip, specialty. If NPI is null,
        /// String.Replace removes the ID token instead of inserting a value.
        /// </summary>
        private string ReplaceParameters(ObjectContext objectContext, string xmlString, Provider provider)
        {
            string processedXmlString = xmlString;
            processedXmlString = processedXmlString.Replace(_replacementParameter_Id, provider.NPI);
            processedXmlString = ReplaceProviderState(objectContext, processedXmlString, provider);
            processedXmlString = ReplaceProviderZip(objectContext, processedXmlString, provider);
            processedXmlString = ReplaceProviderSpecialty(processedXmlString, provider);
            return processedXmlString;
        }
        /// <summary>
        /// Prefers ANSICode and falls back to Name, with an empty ANSICode treated like a missing
        /// one. For example, ANSICode "" with Name "Cardiology" inserts "Cardiology", and no
        /// specialty at all inserts "".
        /// </summary>
        private string ReplaceProviderSpecialty(string request, Provider provider)
        {
            var specialtyName = provider.Specialty?.ANSICode;
            if (string.IsNullOrEmpty(specialtyName))
            {
                specialtyName = provider.Specialty?.Name;
            }
            specialtyName = specialtyName ?? "";
            request = request.Replace(_replacementParameter_SpecialtyCode, specialtyName);
            return request;
        }
        /// <summary>
        /// Uses the practice main address only when the provider is flagged to use practice billing
        /// settings and that address gives a non-empty state. Otherwise it falls back to the
        /// provider's own Address1. A final null becomes "".
        /// </summary>
        private string ReplaceProviderState(ObjectContext objectContext, string request, Provider provider)
        {
            var state = "";
            if (provider.UsePracticeSettingsBillingAddress)
            {
                state = PracticeSettings.GetPracticeSettings(objectContext, true).MainAddress?.State;
            }
            if (string.IsNullOrEmpty(state))
            {
                state = objectContext.GetObjectFromTable<ViewProvider>(provider.PersonUid).Address1?.State;
            }
            state = state ?? "";
            request = request.Replace(_replacementParameter_State, state);
            return request;
        }
        /// <summary>
        /// Chooses between the practice address and the provider address the same way as the state,
        /// then truncates the result. For example, "12345-6789" becomes "12345", while "1234" is
        /// inserted unchanged.
        /// </summary>
        private string ReplaceProviderZip(ObjectContext objectContext, string request, Provider provider)
        {
            var zipCode = "";
            if (provider.UsePracticeSettingsBillingAddress)
            {
                zipCode = PracticeSettings.GetPracticeSettings(objectContext, true).MainAddress?.Zip;
            }
            if (string.IsNullOrEmpty(zipCode))
            {
                zipCode = objectContext.GetObjectFromTable<ViewProvider>(provider.PersonUid).Address1?.Zip;
            }
            zipCode = zipCode ?? "";
            // ConnectiveRx only supports 5 digit zip codes
            if (zipCode.Length > 5)
            {
                zipCode = zipCode.Substring(0, 5);
            }
            request = request.Replace(_replacementParameter_Zip, zipCode);
            return request;
        }
        /// <summary>
        /// One context serves the cookie, provider and template lookups. A missing cookie or
        /// provider throws, and the caller turns that into a Failure result. The body is sent as
        /// UTF-8 application/xml.
        /// </summary>
        private HttpRequestMessage GetHttpRequest(string url)
        {
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("ConnectiveRXService.GetHttpRequest", null))
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);

                string cookie = GetLoginContentRequestCookie(objectContext);
                if (string.IsNullOrEmpty(cookie))
                {
                    throw new Exception("ConnectiveRX loging content request cookie not found");
                }

                Provider provider = GetProviderFromCurrentUser(objectContext);
                if (provider == null)
                {
                    throw new Exception("ConnectiveRX Provider row not found for current user");
                }

                request.Headers.Add("Cookie", cookie);
                string requestContent = BuildXmlRequest(objectContext, provider);
                request.Content = new StringContent(requestContent, Encoding.UTF8, "application/xml");
                return request;
            }
        }
        private Provider GetProviderFromCurrentUser(ObjectContext objectContext)
        {
            // The Provider row is fetched using the current user's UserId as its key.
            return objectContext.GetObjectFromTable<Provider>(_currentUserContext.CurrentUser.UserId);
        }
        public CommandResult<CollectiveRxLoginDto> GetConnectiveRxLoginContent()
        {
            string url = GetLoginContentRequestUrl();
            try
            {
                CollectiveRxLoginDto loginDto = new CollectiveRxLoginDto();

                HttpRequestMessage request = GetHttpRequest(url);
                HttpResponseMessage response = GetHttpResponse(request);

                // Only a 2xx response with a non-empty body returns success. A 2xx response with
                // an empty body falls through to the failure message below.
                if (response.IsSuccessStatusCode)
                {
                    string xmlContent = response.Content.ReadAsStringAsync().Result;
                    if (!string.IsNullOrEmpty(xmlContent))
                    {
                        // A quick case-insensitive check for the marker before any parsing. Bodies
                        // without it fail here with a fixed message.
                        if (!xmlContent.Contains("<BRIEF_HTML>", StringComparison.CurrentCultureIgnoreCase))
                        {
                            throw new Exception("ConnectiveRX did not return HTML result");
                        }
                        var resultHtml = ParseResponseXml(xmlContent);
                        // The extracted HTML is converted to ASCII bytes and then base64-encoded
                        // for the DTO.
                        loginDto.content = Convert.ToBase64String(new ASCIIEncoding().GetBytes(resultHtml));

                        loginDto.durationTimeout = GetLoginContentDisplayDurationSeconds();

                        return CommandResult.Success(loginDto);

                    }
                }

                // The message starts with the status code, followed by the body text when content
                // exists or by the reason phrase otherwise.
                string failureMessage = null;
                failureMessage = "ConnectiveRX Failure Result code: " + response.StatusCode.ToString();
                if (response.Content != null)
                {
                    failureMessage += Environment.NewLine + response.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    failureMessage += Environment.NewLine + $"Reason: {response.ReasonPhrase}";
                }
                 
                throw new Exception(failureMessage);

            }
            catch (Exception ex)
            {
                // Every exception raised after the URL lookup ends up here, including parse errors
                // that ParseResponseXml has already logged and wrapped. The message includes the
                // URL.
                var message = FormatErrorMessage("ConnectiveRX request failed", url, ex);
                if (_logger.IsDebugEnabled)
                {
                    _logger.Debug(message, ex);
                }
                return CommandResult.Failure<CollectiveRxLoginDto>(message);
            }
        }
        /// <summary>
        /// HTML-decodes the whole body before XML parsing, so an entity-encoded document becomes
        /// real markup. The root must be PDRBRIEF_RESPONSE with a BRIEF_HTML child, and the
        /// element's text Value is returned. A different root makes the chained Element call throw,
        /// which is caught and wrapped like any other parse error.
        /// </summary>
        public string ParseResponseXml(string responseXml)
        {
            try
            {
                responseXml = HttpUtility.HtmlDecode(responseXml);
                var xDocument = XDocument.Parse(responseXml);
                var xele = xDocument.Element("PDRBRIEF_RESPONSE").Element("BRIEF_HTML");
                if (xele == null)
                {
                    throw new Exception("ConnectiveRX response does not contain BRIEF_HTML element");
                }
                return xele.Value;
            }
            catch (Exception ex)
            {
                string message = FormatErrorMessage("ConnectiveRX response XML is invalid", null, ex);

                _logger.Error(message, ex);
                throw new Exception(message, ex);
            }

        }
        /// <summary>
        /// Virtual, so the transport can be replaced by overriding it. It blocks on SendAsync
        /// through Result.
        /// </summary>
        public virtual HttpResponseMessage GetHttpResponse(HttpRequestMessage request)
        {
            return GetHttpClient().SendAsync(request).Result;
        }
        /// <summary>
        /// Builds a new handler and client on every call. The certificate callback accepts the
        /// server only when no SSL policy errors are reported.
        /// </summary>
        private HttpClient GetHttpClient()
        {
            var httpClientHandler = new WebRequestHandler();
            httpClientHandler.ServerCertificateValidationCallback += (sender, certificate, chain, errors) =>
            {
                return errors == SslPolicyErrors.None;
            };
            return new HttpClient(httpClientHandler);
        }
        /// <summary>
        /// Layout: the local message, a "URL:" line (left empty when url is null), an "ERROR:" line
        /// when the exception message is non-empty, and then the full exception text with its stack
        /// trace.
        /// </summary>
        private string FormatErrorMessage(string localMessage, string url, Exception ex)
        {
            string message = localMessage + Environment.NewLine + $"URL: {url}";
            if (!string.IsNullOrEmpty(ex.Message))
            {
                message += Environment.NewLine + "ERROR: " + ex.Message;
            }
            message += Environment.NewLine + ex.ToString();

            return message;
        }
    }
}
