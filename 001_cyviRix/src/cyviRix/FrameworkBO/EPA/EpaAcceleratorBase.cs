/*
 * Builds the data needed to open an electronic prior authorization session, after three gates
 * checked in a fixed order: license, add-in active state, then ePA permission. The provider path
 * collects provider IDs (SPIs) from each selected provider and that provider's active directory
 * entries. The patient path instead checks patient or eligibility fields, depending on the
 * accelerator type. Both paths request one token from the injected common service and, on success,
 * return the URL-encoded token and a worklist URL through ref parameters. The HTML methods repeat
 * the same three gates and return either the service's error page or a small fixed status page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using AppService.Core.Security;
using Neo.Core;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces.EPA;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.FrameworkBO.Util.Surescripts.Epa;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;

namespace cyviRix.FrameworkBO.EPA
{
    public abstract class EpaAcceleratorBase : IEpaAcceleratorBase
    {
        /// <summary>
        /// All license, active-state, SPI, token, URL and error-page lookups go through this
        /// injected service.
        /// </summary>
        private readonly IEpaCommonServiceBase _epaCommonServiceBase;

        /// <summary>
        /// These messages are protected and not readonly, so a derived class can replace their
        /// text.
        /// </summary>
        protected string InactiveMsg = "AddIn \"ePA Surescripts\" is checked \"Inactive\".";
        protected string NoPermissionMsg = "You do not have access to the Electronic Prior Authorization.";
        protected string NoLicense = "You are not licensed to use ePA.";

        protected EpaAcceleratorBase(IEpaCommonServiceBase epaCommonServiceBase)
        {
            _epaCommonServiceBase = epaCommonServiceBase;
        }

        /// <summary>
        ///     Get Post data for the selected providers.
        /// </summary>
        /// <returns></returns>
        public bool GetProviderAcceleratorPostData(PRMServerContext serverContext,
            ICurrentUserBase currentUser,
            Func<Permission, bool> hasPermission,
            ObjectContext objectContext,
            AcceleratorTypes acceleratorType,
            IEntityObjectList<Prm.BusinessObject.Provider> providerList,
            ref string authToken,
            ref string url,
            ref string errorMsg)
        {
            // All three outputs are cleared first, so any failure returns false with an empty
            // token and URL, and the later += appends to an empty message.
            authToken = "";
            url = "";
            errorMsg = "";

            // Only the first failing gate sets errorMsg; later gates and the provider work are
            // skipped.
            if (!_epaCommonServiceBase.IsValidEpaLicense(currentUser))
            {
                errorMsg = NoLicense;
            }
            else if (_epaCommonServiceBase.Inactive(currentUser))
            {
                errorMsg = InactiveMsg;
            }
            else if (!hasPermission(Permission.ePA))
            {
                errorMsg = NoPermissionMsg;
            }
            else if (providerList != null && providerList.Count != 0)
            {
                // Reached only with a non-null, non-empty list; a null or empty list falls through
                // to "Missing providers.".
                var spiList = new List<String>();

                // Check providers of the list have a SPI or not and Add it to the list.
                foreach (cyviRix.Prm.BusinessObject.Provider p in providerList)
                {
                    // A provider with no SPI is skipped entirely, including its directory entries.
                    string sPI = _epaCommonServiceBase.GetSureScriptsProviderID(p);

                    if (!String.IsNullOrEmpty(sPI))
                    {
                        spiList.Add(sPI);

                        ProviderDirectoryFactory factory =
                            new ProviderDirectoryFactory(p.Context);
                        // The directory query passes the provider's PersonUid as ProviderUid and
                        // keeps only active entries that belong to an active provider.
                        IEntityObjectList<ProviderDirectory> providerDirectoryList =
                            factory.Find(
                                "ProviderUid = {0} AND Inactive = 0 AND Provider.Inactive = 0",
                                p.PersonUid
                            );

                        foreach (ProviderDirectory pd in providerDirectoryList)
                        {
                            // A directory SPI is added only if it differs from the provider's own
                            // SPI, is non-empty, is exactly 13 characters long and has not been
                            // collected already. The provider's own SPI, added above, gets no
                            // duplicate check.
                            if (pd.SPI != sPI &&
                                !String.IsNullOrEmpty(pd.SPI) &&
                                pd.SPI.Length == 13 &&
                                !spiList.Contains(pd.SPI))
                            {
                                ClaimFormatValueFactory claimFormatValueFactory =
                                    new ClaimFormatValueFactory(p.Context);
                                IEntityObjectList<ClaimFormatValue> claimFormatValueList =
                                    claimFormatValueFactory.Find(
                                        "ProviderUid = {0} AND ClaimFormatValueTypeUid = {1} AND Value = {2} AND Provider.Inactive = 0",
                                        p.PersonUid, SystemGuid.SPIClaimFormatValueTypeUid, pd.SPI);

                                // The directory SPI is added whenever the claim format lookup
                                // returns a list object.
                                if (claimFormatValueList != null)
                                {
                                    spiList.Add(pd.SPI);
                                }
                            }
                        }
                    }
                }

                // The wording depends on how many providers were selected; for example, three
                // providers with no SPI give "None of the selected providers...".
                if (spiList.Count == 0)
                {
                    if (providerList.Count > 1)
                    {
                        errorMsg = "None of the selected providers have a \"SPI\" value.";
                    }
                    else
                    {
                        errorMsg = "The selected provider does not have a \"SPI\" value.";
                    }
                }
                else
                {
                    // All collected SPIs go into one token request.
                    EPAAuthTokenMessage tokenMessage = _epaCommonServiceBase.GetTokenFromSurescripts(serverContext, currentUser.CustomerNumber, currentUser,
                        acceleratorType, spiList);

                    // Success needs both an empty error message and a non-empty token. The token
                    // is URL-encoded so characters such as + or / survive when it is posted.
                    if (string.IsNullOrEmpty(tokenMessage.ErrorMessage) && !string.IsNullOrEmpty(tokenMessage.Token))
                    {
                        authToken = HttpUtility.UrlEncode(tokenMessage.Token);
                        url = _epaCommonServiceBase.UrlWorkList(currentUser, objectContext);

                        return true;
                    }
                    // An empty token with no error text gives the generic message, appended to
                    // errorMsg.
                    if (!string.IsNullOrEmpty(tokenMessage.ErrorMessage))
                    {
                        errorMsg += tokenMessage.ErrorMessage;
                    }
                    else
                    {
                        errorMsg += "Missing auto token.";
                    }
                }
            }
            else
            {
                errorMsg = "Missing providers.";
            }
            return false;
        }

        /// <summary>
        ///     Get Post data.
        /// </summary>
        /// <returns></returns>
        public bool GetPatientAcceleratorPostData(PRMServerContext serverContext,
            ICurrentUserBase currentUser,
            Func<Permission, bool> hasPermission,
            ObjectContext objectContext,
            AcceleratorTypes acceleratorType,
            string patientID,
            string subscriberID,
            string payorID,
            string providerSPI,
            ref string authToken,
            ref string url,
            ref string errorMsg)
        {
            // Only authToken and url are cleared here; errorMsg keeps whatever the caller passed
            // in, and the += below appends to it.
            authToken = "";
            url = "";

            // Checks run in this order: license, active state, permission, provider SPI, then
            // fields that depend on the type. The ePA type needs patientID, and every other type
            // needs both payorID and subscriberID. For example, the ePA type with an empty
            // subscriberID still passes.
            if (!_epaCommonServiceBase.IsValidEpaLicense(currentUser))
            {
                errorMsg = NoLicense;
            }
            else if (_epaCommonServiceBase.Inactive(currentUser))
            {
                errorMsg = InactiveMsg;
            }
            else if (!hasPermission(Permission.ePA))
            {
                errorMsg = NoPermissionMsg;
            }
            else if (String.IsNullOrEmpty(providerSPI))
            {
                errorMsg = "Missing provider SPI.";
            }
            else if (String.IsNullOrEmpty(patientID) && acceleratorType == AcceleratorTypes.ePA)
            {
                errorMsg = "Missing patient External ID.";
            }
            else if ((String.IsNullOrEmpty(payorID) || String.IsNullOrEmpty(subscriberID)) &&
                     acceleratorType != AcceleratorTypes.ePA)
            {
                errorMsg = "Missing patient eligibility information (payer ID or subscriber ID).";
            }
            else
            {
                // Here we have what we need to generate url and post data
                EPAAuthTokenMessage tokenMessage = _epaCommonServiceBase.GetTokenFromSurescripts(serverContext, currentUser.CustomerNumber, currentUser,
                    acceleratorType, null, patientID, subscriberID, payorID, providerSPI);


                // The success test and error handling are the same as in the provider path, except
                // that no SPI list is sent (null) and the patient fields are passed instead.
                if (string.IsNullOrEmpty(tokenMessage.ErrorMessage) && !string.IsNullOrEmpty(tokenMessage.Token))
                {
                    authToken = HttpUtility.UrlEncode(tokenMessage.Token);
                    url = _epaCommonServiceBase.UrlWorkList(currentUser, objectContext);

                    return true;
                }
                if (!string.IsNullOrEmpty(tokenMessage.ErrorMessage))
                {
                    errorMsg += tokenMessage.ErrorMessage;
                }
                else
                {
                    errorMsg += "Missing auto token.";
                }
            }

            return false;
        }

        /// <summary>
        ///     Get HTML document of connecting message.
        /// </summary>
        /// <returns></returns>
        public string ConnectingHTMLDocument(ICurrentUserBase currentUser,
            Func<Permission, bool> hasPermission)
        {
            // Shown while the session connects; the three gates return the service's error page
            // instead. The X-UA-Compatible meta tag asks Internet Explorer to render in IE9 mode.
            if (!_epaCommonServiceBase.IsValidEpaLicense(currentUser))
            {
                return _epaCommonServiceBase.HTMLErrorMsg(NoLicense);
            }
            if (_epaCommonServiceBase.Inactive(currentUser))
            {
                return _epaCommonServiceBase.HTMLErrorMsg(InactiveMsg);
            }
            if (!hasPermission(Permission.ePA))
            {
                return _epaCommonServiceBase.HTMLErrorMsg(NoPermissionMsg);
            }
            var html = new StringBuilder();
            html.AppendLine("<html><meta http-equiv=\"X-UA-Compatible\" content=\"IE=9\" >");
            html.AppendLine("<body>");
            html.AppendLine(
                "<font style=\"font-size:18px; font-family:Arial; color:black\">Connecting to ePA Surescripts...</font>");
            html.AppendLine("</body>");
            html.AppendLine("</html>");
            return html.ToString();
        }

        /// <summary>
        ///     Get HTML document of requesting token message.
        /// </summary>
        /// <returns></returns>
        public string RequestingTokenHTMLDocument(ICurrentUserBase currentUser, Func<Permission, bool> hasPermission)
        {
            // Same gates and page layout as the connecting page, with token-request status text.
            if (!_epaCommonServiceBase.IsValidEpaLicense(currentUser))
            {
                return _epaCommonServiceBase.HTMLErrorMsg(NoLicense);
            }
            if (_epaCommonServiceBase.Inactive(currentUser))
            {
                return _epaCommonServiceBase.HTMLErrorMsg(InactiveMsg);
            }
            if (!hasPermission(Permission.ePA))
            {
                return _epaCommonServiceBase.HTMLErrorMsg(NoPermissionMsg);
            }
            var html = new StringBuilder();
            html.AppendLine("<html><meta http-equiv=\"X-UA-Compatible\" content=\"IE=9\" >");
            html.AppendLine("<body>");
            html.AppendLine(
                "<font style=\"font-size:18px; font-family:Arial; color:black\">Requesting a token from Surescripts...</font>");
            html.AppendLine("</body>");
            html.AppendLine("</html>");
            return html.ToString();
        }

        /// <summary>
        ///     Empty HTML document.
        /// </summary>
        /// <returns></returns>
        public string EmptyHTMLDocument(ICurrentUserBase currentUser, Func<Permission, bool> hasPermission)
        {
            // Returns a page with an empty body, but only after the same three gates pass.
            if (!_epaCommonServiceBase.IsValidEpaLicense(currentUser))
            {
                return _epaCommonServiceBase.HTMLErrorMsg(NoLicense);
            }
            if (_epaCommonServiceBase.Inactive(currentUser))
            {
                return _epaCommonServiceBase.HTMLErrorMsg(InactiveMsg);
            }
            if (!hasPermission(Permission.ePA))
            {
                return _epaCommonServiceBase.HTMLErrorMsg(NoPermissionMsg);
            }
            var html = new StringBuilder();
            html.AppendLine("<html><meta http-equiv=\"X-UA-Compatible\" content=\"IE=9\" >");
            html.AppendLine("<body>");
            html.AppendLine("</body>");
            html.AppendLine("</html>");
            return html.ToString();
        }
    }
}
