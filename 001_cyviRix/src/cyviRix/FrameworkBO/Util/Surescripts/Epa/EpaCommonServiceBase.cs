/*
 * Gives the prior-authorization services one shared base. It holds the gate that decides whether a
 * user may send (licence, then add-in, then permission) and the medication and provider checks
 * that decide what can be sent. It also holds three portal calls, each of which builds a contents
 * element, passes it through Call and maps the answer onto a message object. Call is the only way
 * out: it adds the action and a fresh request id, serializes without formatting and hands the text
 * to the subclass's SendNorsaviaMessageSync. The transport therefore differs per service while the
 * envelope and the answer handling stay here. The portal calls never throw; failures come back in
 * ErrorMessage alongside null or empty content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using AppService.Core.Models.Security;
using AppService.Core.Security;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.Surescripts.Epa
{
    /// <summary>
    /// What the ePA services share: the licence, add-in and permission checks, the prescriber's SPI, and the calls to
    /// Surescripts' prior-authorization portal. A call is a data-exchange request (request/action/RequestId/contents)
    /// that each service sends its own way (SendNorsaviaMessageSync); the answer's status says success and its
    /// contents hold the token or list, else the error.
    /// </summary>
    public abstract class EpaCommonServiceBase : IEpaCommonServiceBase
    {
        /// <summary>
        /// This name goes on the permission result whatever the outcome.
        /// </summary>
        public const string EpaFullPermissionName = "ePA";
        /// <summary>The licence asset that ePA needs.</summary>
        public const string EpaLicenseCode = "EPA";
        /// <summary>
        /// Every portal call passes this to SendNorsaviaMessageSync as the transmission type.
        /// </summary>
        public const string EpaTransmissionType = "ePATransport";
        /// <summary>Product parameters: the accelerator's address and whether the portal's test system is used.</summary>
        public const string AcceleratorUrlParameter = "ePA.AcceleratorUrl";
        public const string TestModeParameter = "ePA.TestMode";

        private const string NotLicensed = "You are not licensed to use ePA.";
        private const string InactiveMsg = "AddIn \"ePA Surescripts\" is checked \"Inactive\".";
        private const string NoPermission = "You do not have access to the Electronic Prior Authorization.";

        public INorsaviaClientUtil NorsaviaClientUtil { get; set; }

        /// <summary>Sends one data-exchange request and returns the answer.</summary>
        public abstract string SendNorsaviaMessageSync(PRMServerContext serverContext, string transmissionType, string outboundMsg);

        public bool IsValidEpaLicense(ICurrentUserBase currentUser)
        {
            // A null user counts as unlicensed instead of throwing, so IsSendEpaAllowed can report
            // it as a reason.
            return currentUser != null && currentUser.HasLicense(EpaLicenseCode);
        }

        public bool Inactive(ICurrentUserBase currentUser)
        {
            // This needs a non-null user because it reads the user's context; IsSendEpaAllowed
            // only reaches it after the licence check has passed, which rules out null.
            return !ListAddIn.IsAddInEnabled(SystemGuid.AddIn_ePASurescripts, currentUser.Context);
        }

        /// <summary>Licence, then add-in, then the ePA permission; each failing check gives its reason.</summary>
        protected ComplexPermissionResultDto IsSendEpaAllowed(ICurrentUserBase currentUser, Func<Permission, bool> hasPermission)
        {
            // The checks are exclusive, so only the first failure is reported: a user without a
            // licence and without the permission sees only the licence message. The caller
            // supplies the permission test itself.
            var reasons = new List<string>();
            if (!IsValidEpaLicense(currentUser))
            {
                reasons.Add(NotLicensed);
            }
            else if (Inactive(currentUser))
            {
                reasons.Add(InactiveMsg);
            }
            else if (!hasPermission(Permission.ePA))
            {
                reasons.Add(NoPermission);
            }
            // Allowed exactly when no reason was added.
            return new ComplexPermissionResultDto(EpaFullPermissionName, reasons.Count == 0, reasons.ToArray());
        }

        /// <summary>Not inactivated, and on the visit's date (when given) not yet stopped.</summary>
        public bool IsActiveForEpa(RelPatientMedication relPatientMedication, DateTime? currentVisitDate = null)
        {
            // Any inactivation date later than MinValue counts as inactivated, whatever the visit
            // date.
            if (relPatientMedication == null || relPatientMedication.InactiveDate > DateTime.MinValue)
            {
                return false;
            }
            var stopDate = relPatientMedication.OverallStopDate;
            // With no visit date, or no stop date, an active medication qualifies; otherwise only
            // the calendar dates are compared, so a stop on the visit's own day still qualifies
            // and a stop one day earlier does not.
            return !currentVisitDate.HasValue || NeoDate.IsNullOrEmpty(stopDate) || stopDate.Value.Date >= currentVisitDate.Value.Date;
        }

        public bool IsTestMode(ObjectContext objectContext)
        {
            return ListProductParameter.GetBoolValueWithDefault(objectContext, TestModeParameter);
        }

        public EPAAuthTokenMessage GetTokenFromSurescripts(PRMServerContext serverContext, string customerNumber, ICurrentUserBase currentUser,
            AcceleratorTypes acceleratorType, IList<string> providerSPIs, string patientID, string subscriberID, string payorID, string providerSPI)
        {
            // ProviderSPI elements come from the list and then the single SPI, with null and empty
            // values dropped, so the request may carry none, one or several, and an SPI that
            // appears in both is sent twice; a null list is treated as empty. Test mode is read
            // here from the user's context, whereas GetProcessesList takes it as an argument.
            var contents = new XElement("AuthTokenRequest",
                new XElement("CustomerNumber", customerNumber),
                new XElement("UserUid", currentUser.CurrentUserUid),
                new XElement("AcceleratorType", acceleratorType),
                new XElement("TestMode", IsTestMode(currentUser.Context)),
                (providerSPIs ?? new List<string>()).Concat(new[] { providerSPI }).Where(s => !string.IsNullOrEmpty(s)).Select(s => new XElement("ProviderSPI", s)),
                new XElement("PatientID", patientID),
                new XElement("SubscriberID", subscriberID),
                new XElement("PayorID", payorID));
            string error;
            var answer = Call(serverContext, "GetAuthToken", contents, out error);
            // On failure Call returns null, so Token is null and ErrorMessage holds the reason; on
            // success the token is the text of the answer's contents.
            return new EPAAuthTokenMessage { Token = answer?.Value, ErrorMessage = error };
        }

        public PAProcessesMessage GetProcessesList(PRMServerContext serverContext, string customerNumber, bool isTestMode, string externalID, string providerSPI)
        {
            var contents = new XElement("PAProcessesRequest",
                new XElement("CustomerNumber", customerNumber),
                new XElement("TestMode", isTestMode),
                new XElement("PatientID", externalID),
                new XElement("ProviderSPI", providerSPI));
            string error;
            var answer = Call(serverContext, "GetPAProcesses", contents, out error);
            // Each child of the answer's contents becomes one process; a failure or an empty
            // success gives an empty list, never null.
            return new PAProcessesMessage { Processes = answer?.Elements().ToList() ?? new List<XElement>(), ErrorMessage = error };
        }

        public void GetWorkList(PRMServerContext serverContext, MMPASummaryMessage msg, string subscriberID, string payorID, string providerSPI,
            AcceleratorTypes acceleratorType)
        {
            var contents = new XElement("WorkListRequest",
                new XElement("AcceleratorType", acceleratorType),
                new XElement("SubscriberID", subscriberID),
                new XElement("PayorID", payorID),
                new XElement("ProviderSPI", providerSPI));
            string error;
            var answer = Call(serverContext, "GetWorkList", contents, out error);
            // The caller's message is filled in place instead of a new one being returned, and
            // both Items and ErrorMessage are overwritten on every call.
            msg.Items = answer?.Elements().ToList() ?? new List<XElement>();
            msg.ErrorMessage = error;
        }

        /// <summary>The SPI of the provider's directory entry for the service site (or his first active one), when valid.</summary>
        public string GetSureScriptsProviderID(Provider p, Guid? serviceSiteUid)
        {
            // A null provider skips the lookup, and a missing service site is looked up as
            // Guid.Empty; an SPI that is missing or fails IsSPIValid comes back as an empty
            // string, never null.
            var spi = p == null ? null : ProviderDirectory.GetProviderDirectory(p, serviceSiteUid ?? Guid.Empty)?.SPI;
            return ProviderDirectory.IsSPIValid(spi) ? spi : string.Empty;
        }

        /// <summary>The accelerator's address, opened on its work list.</summary>
        public string UrlWorkList(ICurrentUserBase currentUser, ObjectContext objectContext)
        {
            // The #/worklist fragment is added to whatever the parameter holds, so an empty
            // parameter yields just the fragment.
            return ListProductParameter.GetParameterValueString(objectContext, AcceleratorUrlParameter) + "#/worklist";
        }

        public string HTMLErrorMsg(string errorMsg)
        {
            // The message is given its prefix by ErrorMessage and then HTML-encoded before it goes
            // into the page, so any markup in a portal error shows as plain text.
            return "<html><meta http-equiv=\"X-UA-Compatible\" content=\"IE=9\" >" + Environment.NewLine + "<body>" + Environment.NewLine
                + "<font style=\"font-size:18px; font-family:Arial; color:red\">" + WebUtility.HtmlEncode(ErrorMessage(errorMsg)) + "</font>" + Environment.NewLine
                + "</body>" + Environment.NewLine + "</html>" + Environment.NewLine;
        }

        public string ErrorMessage(string errorMsg)
        {
            return "ePA Surescripts: " + errorMsg;
        }

        /// <summary>The answer's contents on success; else null, with the portal's (or the send's) error.</summary>
        private XElement Call(PRMServerContext serverContext, string action, XElement contents, out string error)
        {
            // Each call gets a new RequestId, and the caller's element is wrapped in a contents
            // element, so the payload sits one level below it.
            var request = new XDocument(new XElement("request",
                new XElement("action", action),
                new XElement("RequestId", Guid.NewGuid()),
                new XElement("contents", contents)));
            try
            {
                // Anything thrown by the send, by parsing an answer that is not XML, or by the
                // reads below becomes the error text, so callers only ever see null plus a
                // message.
                var answer = XDocument.Parse(SendNorsaviaMessageSync(serverContext, EpaTransmissionType, request.ToString(SaveOptions.DisableFormatting)));
                // Descendants searches the whole answer, so status, contents and error are found
                // at any depth, and the first of each is used.
                var answerContents = answer.Descendants("contents").FirstOrDefault();
                if ((string)answer.Descendants("status").FirstOrDefault() == "success")
                {
                    error = null;
                    // A success without contents still returns an empty element, which keeps the
                    // rule that non-null means success and null means failure.
                    return answerContents ?? new XElement("contents");
                }
                // The error is chosen in this order: an error element, then the text of the
                // contents, then a generic message that names the action.
                error = (string)answer.Descendants("error").FirstOrDefault() ?? answerContents?.Value ?? "The ePA portal did not answer " + action + ".";
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return null;
        }
    }
}
