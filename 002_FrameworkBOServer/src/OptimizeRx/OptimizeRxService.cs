/*
 * Fetches login content for the current user's provider from an external endpoint. The endpoint
 * URL, XML request template, key, display duration and disable flag are all product parameters
 * read through ListProductParameter. GetOptimizeRxLoginContent builds the request body from the
 * stored template. It loads the Provider row keyed by the current user's id and fills the
 * template's tokens with the provider's NPI, state and zip and the configured key. It then posts
 * the body as UTF-8 XML and returns the text of the first StandardTag element with the configured
 * display duration. Each getter opens and disposes its own object context, while the template
 * filling shares one context.
 */
using AppService.Core.Models.HomeDashboard;
using AppService.Core.Services.Users;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.OptimizeRx;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;


namespace FrameworkBO.Server.OptimizeRx
{
    public class OptimizeRxService : IOptimizeRxService
    {
        private ICurrentUserContext _currentUserContext;
        private IAppServerDbContext _dbContextProvider;
        protected ILog _logger = Logging.MyLogger;
        /// <summary>
        /// Product parameter names read by the getters below; changing a value here changes which
        /// stored setting is read.
        /// </summary>
        public readonly string _loginContentRequestUrl_ParameterName = "OptimizeRX.LoginContentRequest.Url";
        public readonly string _loginContentRequestDisplayDuration_ParameterName = "OptimizeRX.LoginContentRequest.DisplayDurationSeconds";
        public readonly string _loginContentRequestDisableDisplay_ParameterName = "OptimizeRX.LoginContentRequest.DisableDisplay";
        public readonly string _loginContentRequestXmlTemplate_ParameterName = "OptimizeRX.LoginContentRequest.XMLRequestTemplate";
        public readonly string _loginContentRequestKey_ParameterName = "OptimizeRX.LoginContentRequest.Key";
        /// <summary>
        /// Placeholder tokens expected in the stored XML template; string.Replace substitutes every
        /// occurrence of each token, not just the first.
        /// </summary>
        public readonly string _replacementParameter_Id = "##PRACTITIONERID##";
        public readonly string _replacementParameter_State = "##PRACTITIONERSTATE##";
        public readonly string _replacementParameter_Zip = "##PRACTITIONERZIPCODE##";
        public readonly string _replacementParameter_Key = "##KEY##";


        public OptimizeRxService(IAppServerDbContext dbContextProvider, ICurrentUserContext currentUserContext)
        {
            _dbContextProvider = dbContextProvider;
            _currentUserContext = currentUserContext;
        }
        /// <summary>
        /// Opens a short-lived object context just for this one read and disposes it before the URL
        /// is returned.
        /// </summary>
        private string GetLoginContentRequestUrl()
        {
            using (var oc = _dbContextProvider.GetDefaultObjectContext("OptimizeRXService.GetLoginContentRequestUrl"))
            {
                return ListProductParameter.GetParameterValue<string>(oc, _loginContentRequestUrl_ParameterName);
            }
        }
        private int GetLoginContentDisplayDurationSeconds()
        {
            using (var oc = _dbContextProvider.GetDefaultObjectContext("OptimizeRXService.GetLoginContentDisplayDuration"))
            {
                return ListProductParameter.GetParameterValue<int>(oc, _loginContentRequestDisplayDuration_ParameterName);
            }
        }
        /// <summary>
        /// Public so callers can check the disable flag themselves; GetOptimizeRxLoginContent does
        /// not read it before posting.
        /// </summary>
        public bool GetLoginContentDisplayDisable()
        {
            using (var oc = _dbContextProvider.GetDefaultObjectContext("OptimizeRXService.GetLoginContentDisplayDisable"))
            {
                return ListProductParameter.GetParameterValue<bool>(oc, _loginContentRequestDisableDisplay_ParameterName);
            }
        }
        private string GetRequestXmlTemplate(ObjectContext objectContext)
        {
            return ListProductParameter.GetParameterValue<string>(objectContext, _loginContentRequestXmlTemplate_ParameterName);
        }
        /// <summary>
        /// Template lookup and substitution both use the caller's context, so the provider,
        /// practice settings and key are all read through one context.
        /// </summary>
        private string BuildXmlRequest(ObjectContext objectContext, Provider provider)
        {
            string request = GetRequestXmlTemplate(objectContext);
            string body = ReplaceParameters(objectContext, request, provider);
            return body;
        }
        /// <summary>
        /// Substitution runs in this order: NPI into the id token, then state, zip and key. Strings
        /// are immutable, so each step's result must be reassigned to request.
        /// </summary>
        private string ReplaceParameters(ObjectContext objectContext, string xmlString, Provider provider)
        {
            string request = xmlString;
            request = request.Replace(_replacementParameter_Id, provider.NPI);
            request = ReplaceProviderState(objectContext, request, provider);
            request = ReplaceProviderZip(objectContext, request, provider);
            request = ReplaceKey(objectContext, request);

            return request;
        }
        private string ReplaceProviderState(ObjectContext objectContext, string request, Provider provider)
        {
            // main practice state first
            string state = "";
            // The practice main address is tried only when the provider is flagged to use the
            // practice billing address; an empty or missing state there falls through to the
            // provider's own Address1.
            if (provider.UsePracticeSettingsBillingAddress)
            {
                state = PracticeSettings.GetPracticeSettings(objectContext, true).MainAddress?.State;
            }
            if (string.IsNullOrEmpty(state))
            {
                //next use provider address
                state = objectContext.GetObjectFromTable<ViewProvider>(provider.PersonUid, ObjectContext.LoadRules.LP)?.Address1?.State;
            }
            // A null from any missing link in the lookup chain (no main address, no ViewProvider
            // row, no Address1) is turned into an empty string before substitution.
            if (state == null) { state = ""; }
            request = request.Replace(_replacementParameter_State, state);
            return request;
        }
        private string ReplaceProviderZip(ObjectContext objectContext, string request, Provider provider)
        {
            // main practice zip first
            string zip = "";
            if (provider.UsePracticeSettingsBillingAddress)
            {
                zip = PracticeSettings.GetPracticeSettings(objectContext, true).MainAddress?.Zip;
            }
            if (string.IsNullOrEmpty(zip))
            {
                //next use provider address
                zip = objectContext.GetObjectFromTable<ViewProvider>(provider.PersonUid, ObjectContext.LoadRules.LP)?.Address1?.Zip;
            }
            //zip cannot exceed 5 characters. Will trim any excess
            if (zip == null) { zip = ""; }
            // Keeps only the first five characters, so "12345-6789" becomes "12345"; values of
            // five characters or fewer pass through unchanged.
            if (zip.Length > 5)
            {
                zip = zip.Substring(0, 5);
            }
            request = request.Replace(_replacementParameter_Zip, zip);
            return request;
        }
        private string ReplaceKey(ObjectContext objectContext, string request)
        {
            string key = ListProductParameter.GetParameterValue<string>(objectContext, _loginContentRequestKey_ParameterName);
            request = request.Replace(_replacementParameter_Key, key);
            return request;
        }
        private string BuildXmlBody()
        {
            using (var oc = _dbContextProvider.GetDefaultObjectContext("OptimizeRXService.BuildXmlBody"))
            {
                var provider = GetProviderFromCurrentUser(oc);
                // A missing Provider row throws here; GetOptimizeRxLoginContent catches it and
                // returns a failure result.
                if (provider == null) throw new Exception("OptimizeRX Provider row not found for current user");
                return BuildXmlRequest(oc, provider);
            }
        }
        private Provider GetProviderFromCurrentUser(ObjectContext objectContext)
        {
            // The Provider row is looked up using the current user's UserId as its key.
            var provider = objectContext.GetObjectFromTable<Provider>(_currentUserContext.CurrentUser.UserId, ObjectContext.LoadRules.LP);
            return provider;
        }
        public async Task<CommandResult<OptimizeRxLoginDto>> GetOptimizeRxLoginContent()
        {
            // Read outside the try block, so an exception while reading the URL reaches the caller
            // rather than becoming a failure result.
            string endpoint = GetLoginContentRequestUrl();
            ValidationResults vr = new ValidationResults();
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // The body is built before the post, so any exception from building, posting
                    // or parsing is handled by the catch below.
                    var content = new StringContent(BuildXmlBody(), Encoding.UTF8, "application/xml");
                    var response = await httpClient.PostAsync(endpoint, content);
                    var responseResult = await response.Content.ReadAsStringAsync();
                    XDocument doc = XDocument.Parse(responseResult);
                    XNamespace ns = doc.Root.GetDefaultNamespace();
                    // Takes the text of the first StandardTag element in the root's default
                    // namespace; Content is null when there is none, and a non-XML response makes
                    // Parse throw.
                    var responseValue = doc.Descendants(ns + "StandardTag").FirstOrDefault()?.Value;
                    // DurationTimeout is read only after the response is parsed, through a
                    // separate object context.
                    var dto = new OptimizeRxLoginDto
                    {
                        Content = responseValue,
                        DurationTimeout = GetLoginContentDisplayDurationSeconds()
                    };

                    return CommandResult.Success<OptimizeRxLoginDto>(dto);
                }
            }
            catch (Exception)
            {
                // Any exception from the try block yields a failure result built from vr, which is
                // created empty above and gets no entries in this method.
                return CommandResult.Failure<OptimizeRxLoginDto>(vr);
            }
        }

    }
}
