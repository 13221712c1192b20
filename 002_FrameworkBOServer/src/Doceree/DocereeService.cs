/*
 * Reads Doceree login-content settings from product parameters and packages them for the login
 * screen. It also inspects the registered customer license to decide whether it counts as a test
 * license. Each parameter read opens and disposes its own object context. GetDocereeLoginContent
 * reads the code first, then the display duration, a placement id taken from the code's markup,
 * and the banner rerun interval. An exception from these later reads becomes a failure result.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Xml;
using System.Xml.Linq;
using AppService.Core.Models.Doceree;
using AppService.Core.Services.Users;
using AppService.Frameworks.Validation;
using log4net;

using Neo.Framework;
using FrameworkBO.Server.Interfaces.Doceree;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;

using cyviRix.Prm.BusinessObject;


namespace FrameworkBO.Server.Doceree
{
    public class DocereeService : IDocereeService
    {
        private ICurrentUserContext _currentUserContext;
        private IAppServerDbContext _dbContextProvider;
        protected ILog _logger = Logging.MyLogger;

        #region Constants

        /// <summary>
        /// These public fields are the keys passed to ListProductParameter lookups; changing one
        /// changes which stored parameter each reader returns.
        /// </summary>
        public readonly string _loginContentRequestCode_ParameterName = "Doceree.LoginContentRequest.Code";

        public readonly string _loginContentRequestDisplayDuration_ParameterName =
            "Doceree.LoginContentRequest.DisplayDurationSeconds";
        
        public readonly string _loginContentRequestDisableDisplay_ParameterName = "Doceree.LoginContentRequest.DisableDisplay";
        
        public readonly string _loginContentRequestAdBannerRerunSeconds_ParameterName = "Doceree.LoginContentRequest.AdBannerRerunSeconds";

        #endregion

        #region Constructor

        public DocereeService(IAppServerDbContext dbContextProvider, ICurrentUserContext currentUserContext)
        {
            this._dbContextProvider = dbContextProvider;
            this._currentUserContext = currentUserContext;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the login content code from the product parameters.
        /// </summary>
        /// <returns>Returns the login content code.</returns>
        public string GetLoginContentCode()
        {
            using (var objCtx = _dbContextProvider.GetDefaultObjectContext("Doceree.LoginContentRequest.Code", null))
            {
                return ListProductParameter.GetParameterValue<string>(objCtx, _loginContentRequestCode_ParameterName);
            }
        }

        private int GetLoginContentDisplayDurationSeconds()
        {
            using (var objCtx = _dbContextProvider.GetDefaultObjectContext("Doceree.LoginContentRequest.DisplayDuration", null))
            {
                return ListProductParameter.GetParameterValue<int>(objCtx,
                    _loginContentRequestDisplayDuration_ParameterName);
            }
        }
        private int GetLoginContentAdBannerRerunSeconds()
        {
            using (var objCtx = _dbContextProvider.GetDefaultObjectContext("Doceree.LoginContentRequest.AdBannerRerunSeconds", null))
            {
                return ListProductParameter.GetParameterValue<int>(objCtx,
                    _loginContentRequestAdBannerRerunSeconds_ParameterName);
            }
        }
        
        /// <summary>
        /// This flag is not part of GetDocereeLoginContent, so callers must check it separately.
        /// </summary>
        public bool GetLoginContentDisplayDisable()
        {
            using (var objCtx = _dbContextProvider.GetDefaultObjectContext("DocereeService.LoginContentRequest.DisplayDisable", null))
            {
                return ListProductParameter.GetParameterValue<bool>(objCtx, _loginContentRequestDisableDisplay_ParameterName);
            }
        }

        /// <summary>
        /// Tells if the license registered for the local machine is a test license or not.
        /// </summary>
        public bool GetRegistrationCustomerLicenseIsTest()
        {
            using ( var ctx = _dbContextProvider.GetDefaultObjectContext("RxCoupon", null) ) {
                // Only one registered license per machine is expected.
                var factory = new ListProductParameterFactory( ctx );
                ListProductParameter ValvivexRegistrationCustomerLicense = factory.FindUnique( "ParameterName = {0}", "RegistrationCustomerLicense");
                if( ValvivexRegistrationCustomerLicense == null || string.IsNullOrEmpty(ValvivexRegistrationCustomerLicense.XMLValue) ) {
                    // No license value available: treat it as a test license to be on the safe side.
                    return true;
                }
                try {
                    // Only a root element named License is read. Parsable XML with another root
                    // gives null here, every later ?. yields null, neither check matches and the
                    // method returns false.
                    XElement licenseElement = XDocument.Parse( ValvivexRegistrationCustomerLicense.XMLValue ).Element("License");
                    // The comparison ignores case, so test="TRUE" also marks a test license.
                    if( String.Equals( licenseElement?.Attribute( "test" )?.Value,
                            "true", StringComparison.OrdinalIgnoreCase ) ) {
                        return true;
                    }
                    // Accounts whose name starts with "test account" are treated as test licenses too.
                    string accountName = licenseElement?.Element( "Account" )?.Attribute( "Name" )?.Value;
                    if( !String.IsNullOrEmpty( accountName ) &&
                        accountName.StartsWith( "test account", StringComparison.OrdinalIgnoreCase) ) {
                        return true;
                    }
                    return false;
                }
                catch( XmlException ) {
                    // Unparsable license data is treated as a test license.
                }
                // Reached only after an XmlException; every successful parse returns inside the
                // try.
                return true;
            }
        }
        
        /// <summary>
        /// Returns the id of the first div whose attribute directly after the tag name is a
        /// double-quoted id. For example, &lt;div id="abc"&gt; gives abc, while &lt;div class="x"
        /// id="abc"&gt; does not match and gives "". Null or empty code also gives "".
        /// </summary>
        private string GetPlacementId(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return "";
            }
            
            string pattern = @"<div\s+id=""([^""]+)""";
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(code, pattern);

            if (match.Success && match.Groups.Count > 1)
            {
                string idValue = match.Groups[1].Value;
                return idValue;
            }
            
            return "";
        }

        public CommandResult<DocereeResponseDto> GetDocereeLoginContent()
        {
            // Read outside the try, so an exception here reaches the caller instead of becoming a
            // failure result.
            string code = GetLoginContentCode();
            
            ValidationResults validationResults = new ValidationResults();

            try
            {
                var response = CommandResult.Success<DocereeResponseDto>(new DocereeResponseDto()
                {
                    Code = code,
                    DurationTimeout = GetLoginContentDisplayDurationSeconds(),
                    PlacementId = GetPlacementId(code),
                    AdBannerRerunSeconds = GetLoginContentAdBannerRerunSeconds()
                });

                return response;
            }
            catch (Exception)
            {
                // The failure carries the still-empty validation results and an empty message; the
                // exception itself is not passed on.
                return CommandResult.Failure<DocereeResponseDto>(validationResults, "");
            }
        }

        #endregion
    }
}
