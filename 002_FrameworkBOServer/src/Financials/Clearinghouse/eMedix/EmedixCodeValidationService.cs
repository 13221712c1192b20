/*
 * Sends claim data for superbills and visits to the eMedix compliance service through a portal
 * proxy and stores the findings. Start and StartRegularOne run a batch over superbills: they drop
 * superbills that have nothing to claim or no eMedix payer, read practice settings into two
 * boundary fields, load submitter parameters, then run ProcessClaims. For each superbill,
 * ProcessClaims formats XML through a content source and an XSLT, sends it, and turns each
 * returned claim error into eReport rows, which may also reset the superbill status.
 * StartSecureOne handles one visit or superbill on demand and returns the response XML plus an
 * HTML summary through an out parameter. For a visit it also updates ABN statuses. Boundaries,
 * credentials, dbContext, saveNeeded and validationEvents all live on the instance, so practice
 * settings must be read before claims are processed, and a single save happens at the end.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net.Http;
using System.Xml;
using System.Xml.Schema;
using Newtonsoft.Json;
using Neo.Core;
using Framework;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using FrameworkBO.Util.DataFormatters;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.TransactionPortal;
using cyviRix.FrameworkBO.Services.Financials.Interfaces;
using StructureMap;

namespace FrameworkBO.Server.Financials.Clearinghouse.eMedix
{
    /// <summary>
    /// Works as a service task (Start, Cancel, status properties) and also as a direct service
    /// (StartRegularOne, StartSecureOne). Only the constructor that takes an IAppServerDbContext
    /// sets the context that the last two methods need.
    /// </summary>
    public class EmedixCodeValidationService : cyviRix.FrameworkBO.Services.Financials.Interfaces.IEmedixCodeValidationService, cyviRix.Framework.Interfaces.IServiceTask
    {
        private cyviRix.Framework.Context.DBContext _dbContext = null;
        private bool _Cancel;
        private string _StatusMessage;
        /// <summary>
        /// Holds the percentage that SetProgress writes through its out parameter.
        /// StatusPercentComplete exposes it to whoever polls the task.
        /// </summary>
        private int _StatusPercentComplete;
        #region Data

        /// <summary>
        /// Collects schema validation messages for BuildFormattedCompliance. Nothing shown clears
        /// this list, so messages stay for as long as the instance lives.
        /// </summary>
        public List<string> validationEvents = new List<string>();

        /// <summary>
        /// Type name that CallContentSource resolves to build the superbill data formatter.
        /// </summary>
        private const string _contentSourceAQN = "FrameworkBO.Util.DataFormatters.SuperbillContentSource";

        public string submitterId;
        public string submitterPassword;
        public string codeValidationUrl;

        private int showWarningBoundary;
        /// <summary>
        /// Set by SetStatusChangeBoundary and read by ErrorLevelCausesReset. A value below 4 makes
        /// every error level reset the superbill status.
        /// </summary>
        private int statusChangeBoundary;

        public cyviRix.Framework.Context.DBContext dbContext
        {
            get { return _dbContext; }
            set { _dbContext = value; }
        }

        /// <summary>
        /// Task entry point. parameters[0] must be a Guid[] of superbills, and contexts[0] must be
        /// a DBContext. It returns dontUseError when settings are missing or code validation is
        /// disabled, "" when no superbill survives filtering, and null after a completed run.
        /// </summary>
        public object Start(object[] parameters, cyviRix.Framework.Interfaces.IContext[] contexts)
        {
            // The object context comes straight from contexts[0], before the loop below looks for
            // contexts by type.
            using (ObjectContext oc = ((cyviRix.Framework.Context.DBContext)contexts[0]).GetObjectContext("CodeValidationViaAlphaIIRequester", true))
            {
                cyviRix.Framework.Context.ClientRuntimeContext clientRuntimeContext = null;
                // Picks the DB and client runtime contexts out of the array in any order. The loop
                // stops as soon as both are found, so a later DBContext does not replace an
                // earlier one once a client context has also been seen.
                foreach (cyviRix.Framework.Interfaces.IContext context in contexts)
                {
                    if (context != null && context is cyviRix.Framework.Context.DBContext)
                    {
                        this.dbContext = (cyviRix.Framework.Context.DBContext)context;
                    }
                    else if (context != null && context is cyviRix.Framework.Context.ClientRuntimeContext)
                    {
                        clientRuntimeContext = (cyviRix.Framework.Context.ClientRuntimeContext)context;
                    }
                    if (this.dbContext != null && clientRuntimeContext != null)
                    {
                        break;
                    }
                }

                Guid[] superbillUids = (Guid[])parameters[0];

                // Drops superbills whose procedures are all marked don't-claim first. The payer
                // lookup then runs only on superbills that still have something to claim.
                superbillUids = RemoveSuperbillsWithOnlyDontClaim(superbillUids, oc);
                superbillUids = RemoveSuperbillsWithoutEmedixPayer(superbillUids, oc);

                SetProgress(1, "Preparing requests", out _StatusPercentComplete);

                // if CodeValidationAtSuperbillEnabled is false, then do not perform the ClaimIE request,
                // instead return status flagging CodeValidationNotEnabled
                PracticeSettingsFactory practiceSettingsFactory = new PracticeSettingsFactory(oc);
                // Takes the first practice settings row. A missing row is handled the same way as
                // validation being turned off.
                PracticeSettings practiceSettings = practiceSettingsFactory.FindFirst("PracticeSettingsUid != null");

                if (practiceSettings == null)
                {
                    // Returns the CodeValidationNotEnabled marker before any request is built or
                    // sent.
                    return dontUseError;
                }
                if (practiceSettings.CodeValidationAtSuperbillEnabled == true)
                {
                    SetWarningBoundary(practiceSettings.CodeValidationMinimumErrorReport);
                    SetStatusChangeBoundary(practiceSettings.CodeValidationErrorStopLevel);
                }
                else
                {
                    return dontUseError;
                }


                // This check comes after the settings check, so a disabled practice gets
                // dontUseError even when the list is empty.
                if (superbillUids.Length == 0)
                {
                    // If there are no superbills to do, simply return
                    return "";
                }

                // Loads the submitter id, password and URL into fields. It must run before
                // ProcessClaims, which passes them to ScrubCodes.
                GetProductParameters(oc);

                ProcessClaims(superbillUids, oc);

                SetProgress(3, "Processing Responses", out _StatusPercentComplete);

                // CreateErrorReport only stages objects in oc. This single save writes every
                // report row and status change from the whole batch at once.
                if (saveNeeded)
                {
                    oc.SaveChanges();
                }

                SetProgress(4, "Responses Processed", out _StatusPercentComplete);
            }

            // Runs after the using block has disposed the object context. The percentage stays at
            // 100 and only the message changes.
            SetProgress(4, "Completed", out _StatusPercentComplete);

            return null;

        }

        public string contentSourceAQN
        {
            get { return _contentSourceAQN; }
        }
        public bool Cancel
        {
            get { return _Cancel; }
            set { _Cancel = value; }
        }
        public string StatusMessage
        {
            get { return _StatusMessage; }
            set { _StatusMessage = value; }
        }
        public int StatusPercentComplete
        {
            get { return _StatusPercentComplete; }
            set { _StatusPercentComplete = value; }
        }



        #endregion

        #region Methods



        /// <summary>
        /// Same flow as Start, but the object context comes from the injected IAppServerDbContext.
        /// dbContext is not set here, so GetEmedixPortalProxy uses whatever value the field already
        /// holds.
        /// </summary>
        public object StartRegularOne(object[] parameters)
        {
            // _appServerDbContext is assigned only by the two-argument constructor. An instance
            // made with the default constructor has it null here.
            using (ObjectContext oc = _appServerDbContext.GetDefaultObjectContext("CodeValidationViaAlphaIIRequester"))
            {

                Guid[] superbillUids = (Guid[])parameters[0];

                superbillUids = RemoveSuperbillsWithOnlyDontClaim(superbillUids, oc);
                superbillUids = RemoveSuperbillsWithoutEmedixPayer(superbillUids, oc);


                SetProgress(1, "Preparing requests", out _StatusPercentComplete);

                // if CodeValidationAtSuperbillEnabled is false, then do not perform the ClaimIE request,
                // instead return status flagging CodeValidationNotEnabled
                PracticeSettingsFactory practiceSettingsFactory = new PracticeSettingsFactory(oc);
                PracticeSettings practiceSettings = practiceSettingsFactory.FindFirst("PracticeSettingsUid != null");

                if (practiceSettings == null)
                {
                    return dontUseError;
                }
                if (practiceSettings.CodeValidationAtSuperbillEnabled == true)
                {
                    SetWarningBoundary(practiceSettings.CodeValidationMinimumErrorReport);
                    SetStatusChangeBoundary(practiceSettings.CodeValidationErrorStopLevel);
                }
                else
                {
                    return dontUseError;
                }


                if (superbillUids.Length == 0)
                {
                    // If there are no superbills to do, simply return
                    return "";
                }

                GetProductParameters(oc);

                ProcessClaims(superbillUids, oc);

                SetProgress(3, "Processing Responses", out _StatusPercentComplete);

                if (saveNeeded)
                {
                    oc.SaveChanges();
                }

                SetProgress(4, "Responses Processed", out _StatusPercentComplete);
            }

            SetProgress(4, "Completed", out _StatusPercentComplete);

            return null;

        }

        /// <summary>
        /// On-demand check for one item. parameters[0] is "Superbill" or "Visit", and parameters[1]
        /// is the Guid. With only one parameter it returns null. FormattedCompliance carries the
        /// HTML summary that ScrubCodes produces.
        /// </summary>
        public string StartSecureOne(out string FormattedCompliance, params object[] parameters)
        {
            FormattedCompliance = string.Empty;
            string response = null;
            submitterId = "Dralano";

            var iDbCtx = this._appServerDbContext.DBContext;
            // Sets the dbContext field so that GetEmedixPortalProxy can build a proxy later in
            // this call.
            this.dbContext = (cyviRix.Framework.Context.DBContext)iDbCtx;
           
            {
                string type = (string)parameters[0];
                if (type == "Superbill" || type == "Visit")
                {
                    if (parameters.Length > 1)
                    {
                        Guid inGuid = (Guid)parameters[1];

                        // For both types, the Guid goes to Scrub, which looks it up as a visit.
                        // Scrub's object context is closed before the full request opens its own.
                        using (ObjectContext oc = iDbCtx.GetObjectContext("EmedixCodeValidationService", true))
                        {
                            response = Scrub(inGuid, oc);
                        }
                        // A non-null Scrub result is the canned missing diagnosis or procedure
                        // response, which skips the portal call. Only null goes on to the full
                        // validation.
                        if (response == null)
                        {
                            response = GetXMLFormattedDataServer(iDbCtx, type, inGuid, out FormattedCompliance);
                        }
                    }
                }
                else
                {
                    // Unknown request types are echoed back as a small XML element instead of
                    // throwing.
                    response = "<UnknownRequest type=" + type + "/>";
                }
            }
            return response;
        }

        /// <summary>
        /// Marker returned whenever practice settings are missing or have code validation switched
        /// off.
        /// </summary>
        private readonly static string _dontUseError = "<CodeValidationNotEnabled />";
        public string dontUseError
        {
            get { return _dontUseError; }
        }

        /// <summary>
        /// Fields requested from the content source for both superbills and visits. The XSLT picked
        /// by GetXslt turns them into the claim document.
        /// </summary>
        private const string _visitFields = "<Fields><Field Name=\"ServicesPerformed\" /><Field Name=\"ProviderNames\" /><Field Name=\"DX\" /><Field Name=\"VisitServiceSite\" /><Field Name=\"VisitAccountName\" /></Fields>";
        public string visitFields
        {
            get { return _visitFields; }
        }

        private IEmedixPortalProxy _emedixPortalProxy;
        /*The connection mode for the EmedixPortalProxy might be overridden in Tests through
        `SetEmedixPortalProxy` to set up a specific proxy implementation which can then
        be used instead of looking up a new EmedixPortalProxy in the method
        `GetEmedixPortalProxy` through `EmedixPortalProxy.GetInstance`.
        
        !!! REMINDER !!!:
        Don't forget to reset the EmedixPortalProxy, so you won't
        leak it's state.*/
        public IEmedixPortalProxy GetEmedixPortalProxy(cyviRix.FrameworkBO.Services.Financials.Models.EmedixTransactionPortalConnectionMode connectionMode)
        {
            /*allow test to overwrite with own proxy e.g. to
            be able to check for http requests and their methods*/
            if (_emedixPortalProxy != null)
            {
                return _emedixPortalProxy;
            }

            // An injected proxy set through SetEmedixPortalProxy takes priority. Otherwise a proxy
            // is looked up with the current dbContext, so that field must already be set.
            return EmedixPortalProxy.GetInstance(dbContext, connectionMode);
        }

        public void SetEmedixPortalProxy(IEmedixPortalProxy emedixPortalProxy)
        {
            _emedixPortalProxy = emedixPortalProxy;
        }

        private IEmedixCodeValidationServiceHelper _emedixCodeValidationServiceHelper;

        /// <summary>
        /// Used for mocking/testing
        /// </summary>
        public IEmedixCodeValidationServiceHelper emedixCodeValidationServiceHelper
        {
            // The getter goes through GetEmedixCodeValidationServiceHelper, so reading it creates
            // the default helper when none was set.
            get { return GetEmedixCodeValidationServiceHelper(); }
            set { _emedixCodeValidationServiceHelper = value; }
        }

        /// <summary>
        /// Used for mocking/testing
        /// </summary>
        public IEmedixCodeValidationServiceHelper GetEmedixCodeValidationServiceHelper()
        {
            // Creates the default helper on first use and caches it in the field. A helper set
            // through the property or constructor is returned as is.
            if (_emedixCodeValidationServiceHelper != null)
            {
                return _emedixCodeValidationServiceHelper;
            }

            _emedixCodeValidationServiceHelper = new EmedixCodeValidationServiceHelper();
            return _emedixCodeValidationServiceHelper;
        }

        /// <summary>
        /// Creates the default helper at once, so FormatVisit, which reads the field directly,
        /// finds it set.
        /// </summary>
        public EmedixCodeValidationService()
        {
            GetEmedixCodeValidationServiceHelper();
        }

        /// <summary>
        /// Dependency-injection constructor. Whatever helper is passed, null included, is stored
        /// without creating a default one.
        /// </summary>
        public EmedixCodeValidationService(
            IAppServerDbContext appServerDbContext, IEmedixCodeValidationServiceHelper emedixCodeValidationServiceHelper)
        {
            _appServerDbContext = appServerDbContext;
            _emedixCodeValidationServiceHelper = emedixCodeValidationServiceHelper;
        }
        private IAppServerDbContext _appServerDbContext;

        /// <summary>
        /// Creates the formatter from a type-name string, loads the requested fields for the uid,
        /// and returns what Save produces as the data string.
        /// </summary>
        public string CallContentSource(
        string contentSourceAQN, string fieldsDesired, Guid uid, string data, string passthruParms, ObjectContext oc)
        {
            FrameworkBO.Util.DataFormatters.IContentSource dataFormatter =
                Framework.Activation.TypeResolver.CreateInstance<FrameworkBO.Util.DataFormatters.IContentSource>(contentSourceAQN);

            // Set before Load so the formatter reads through the supplied oc.
            dataFormatter.UseContextObjects = false;

            dataFormatter.Load(oc, fieldsDesired, uid, data, passthruParms);

            string response = dataFormatter.Save();
            return response;
        }

        /// <summary>
        /// Create eMedix Error report
        /// </summary>
        /// <param name="superbillUid"></param>
        /// <param name="message"></param>
        /// <param name="oc"></param>
        private void CreateErrorReport(Guid superbillUid, string message, ObjectContext oc, string errorLevel)
        {
            // Stages eMedix report entries for one superbill finding. It adds a detail record, a
            // row carrying the message and error level, and a second row describing the status
            // change. Nothing is saved here; it sets saveNeeded for the caller.
            eReportDetailsFactory eReportDetailsfactory = new eReportDetailsFactory(oc);
            eReportDetails eReportDetail = eReportDetailsfactory.CreateObject();
            eReportDetail.importDate = DateTime.Today;
            // Every report detail from this service is labelled with the "Compliance" constant.
            eReportDetail.reportNumber = _Compliance;

            eReportRowsFactory factory = new eReportRowsFactory(oc);
            eReportRows eReportRow = factory.CreateObject();
            eReportRow.eReportDetailUid = eReportDetail.eReportDetailUid;
            eReportRow.superbillUid = superbillUid;
            eReportRow.ClaimReportStatusUid = SystemGuid.ClaimReportStatusNewUid;
            eReportRow.errorFlag = errorLevel;
            eReportRow.errorDescription = message;

            // Set the superbill status back to Superbill Clinical Compliance Errors
            SuperbillFactory superbillFactory = new SuperbillFactory(oc);
            // If the superbill is not found, the method returns after staging the detail and first
            // row, without setting saveNeeded.
            Superbill superbill = superbillFactory.FindObject(superbillUid);
            if (superbill == null)
            {
                return;
            }
            
            // we need to only change the sb status if error level demands it.
            Guid prevStatusUid = superbill.SuperbillStatusUid;
            // The status only moves to Clinical Compliance Errors when ErrorLevelCausesReset
            // allows it. For example, with a stop level of "W" (boundary 4), an "I" finding leaves
            // the status alone.
            if (ErrorLevelCausesReset(errorLevel))
            {
                superbill.SuperbillStatusUid = SystemGuid.ListSuperbillStatus_ClinicalComplianceErrors;
            }
            
            // This second row records the status transition. Its text names the old and new status
            // even when they are the same.
            eReportRows factoryRow = new eReportRowsFactory(oc).CreateObject();
            factoryRow.eReportDetailUid = eReportDetail.eReportDetailUid;
            factoryRow.superbillUid = superbillUid;
            factoryRow.patientUid = superbill.PatientUid;
            // Status rows are filed as Reviewed when the informational-response product parameter
            // is on, and as New otherwise.
            if (this.GetInformationResponseSetting(factoryRow.Context))
            {
                factoryRow.ClaimReportStatusUid = SystemGuid.ClaimReportStatusReviewedUid;
            }
            else
            {
                factoryRow.ClaimReportStatusUid = SystemGuid.ClaimReportStatusNewUid;
            }

            factoryRow.errorDescription = string.Format(
                "Clinical claim scrubbing changed status from {0} to {1}.",
                GetSuperbillStatusName(prevStatusUid, factoryRow.Context),
                GetSuperbillStatusName(superbill.SuperbillStatusUid, factoryRow.Context));

            factoryRow.LastModifiedByUid = eReportRow.LastModifiedByUid;

            // Tells Start, StartRegularOne and GetXMLFormattedDataServer that oc now holds changes
            // to save.
            saveNeeded = true;
        }

        /// <summary>
        /// Set by CreateErrorReport and UpdateProcedureABNStatus and read before SaveChanges.
        /// Nothing shown resets it.
        /// </summary>
        private bool saveNeeded = false;
        /// <summary>
        /// Used as the report number and as the prefix of every error message, with no space after
        /// it, e.g. "ComplianceCode: 12 ...".
        /// </summary>
        private const string _Compliance = "Compliance";

        /// <summary>
        /// Sends claim data in ALPHAII format through the injected proxy field directly, not
        /// through GetEmedixPortalProxy.
        /// </summary>
        public void CreateSendComplianceRequests(string data)
        {
            cyviRix.FrameworkBO.Services.Financials.Models.RequestComplianceRequest request =
                new cyviRix.FrameworkBO.Services.Financials.Models.RequestComplianceRequest();
            request.Format = "ALPHAII";
            request.ClaimData = data;
            _emedixPortalProxy.SendCompliance(request);
        }

        public void FormatSuperbill(Guid superbillUid, ref string requestBuffer, ObjectContext oc)
        {
            XmlDocument cms1500 = new XmlDocument();

            // Pulls the visitFields data for the superbill through the superbill content source.
            string _fields = CallContentSource(contentSourceAQN, visitFields, superbillUid, null, "", oc);
            string xsltFileName = GetXslt(oc, superbillUid, Guid.Empty);
            // The claim header prefix goes in through requestBuffer by reference, and the helper's
            // transformed output comes back through the same variable.
            emedixCodeValidationServiceHelper.DoTransform(_fields, cms1500, ref requestBuffer, xsltFileName);
        }

        public bool GetInformationResponseSetting(ObjectContext oc)
        {
            // The parameter is looked up only while the cached value is unset. If the parameter
            // row is missing, false is returned without caching, so the next call queries again.
            if (!_setInformationToReviewed.HasValue)
            {
                ListProductParameterFactory factory = new ListProductParameterFactory(oc);
                ListProductParameter listProducParameter =
                    factory.FindObject(SystemGuid.ProductParameterInfoResponseReviewed);

                if (listProducParameter == null)
                {
                    return false;
                }
                // A null BoolValueNull on the parameter counts as false.
                _setInformationToReviewed = listProducParameter.BoolValueNull == null ? false : (bool)listProducParameter.BoolValueNull;
            }

            return _setInformationToReviewed == null ? false : (bool)_setInformationToReviewed;
        }
        private bool? _setInformationToReviewed;

        public void GetProductParameters(ObjectContext oc)
        {
            ListProductParameterFactory objectFactory = new ListProductParameterFactory(oc);
            // Each of the three parameters is optional. A missing row leaves the current field
            // value, such as the id set in StartSecureOne, untouched.
            ListProductParameter listProductParameter = objectFactory.FindFirst("ParameterName = {0}",
                                                                                "CodeValidation.SubmitterID");
            if (listProductParameter != null)
            {
                submitterId = listProductParameter.StringValue;
            }
            listProductParameter = objectFactory.FindFirst("ParameterName = {0}",
                                                           "CodeValidation.SubmitterPassword");
            if (listProductParameter != null)
            {
                submitterPassword = listProductParameter.StringValue;
            }
            listProductParameter = objectFactory.FindFirst("ParameterName = {0}", "CodeValidation.Url");
            if (listProductParameter != null)
            {
                codeValidationUrl = listProductParameter.StringValue;
            }
        }

        /// <summary>
        /// Gives the display name of a superbill status, or "" when the uid has no list entry, so
        /// the status-change message still formats.
        /// </summary>
        public string GetSuperbillStatusName(Guid superbillStatusUid, ObjectContext oc)
        {
            ListSuperbillStatusFactory factory = new ListSuperbillStatusFactory(oc);
            ListSuperbillStatus listSuperbillStatus = factory.FindObject(superbillStatusUid);
            if (listSuperbillStatus != null)
            {
                return listSuperbillStatus.Name;
            }
            return "";
        }

        public string ProcessClaim(Guid superbillUid, ObjectContext oc)
        {
            // Opening of the claim document. FormatSuperbill receives this as the starting buffer.
            const string claimHeader = "<?xml version=\"1.0\" encoding=\"utf-16\"?><claims type=\"Professional Claim\">";

            string requestBuffer = claimHeader;
            FormatSuperbill(superbillUid, ref requestBuffer, oc);
            string strError = string.Empty;
            string FormattedCompliance = string.Empty;
            // Sends the formatted claim. When the portal reports failure, the returned text is a
            // synthesized reporterrors document, so ProcessResponse can handle both outcomes the
            // same way.
            string responseBuffer =
                ScrubCodes(requestBuffer.ToString(), codeValidationUrl, submitterId, submitterPassword, ref strError, out FormattedCompliance);
            // Stages report rows for the superbill from the response, whether it came from the
            // portal or was synthesized.
            ProcessResponse(superbillUid, responseBuffer, oc);
            return responseBuffer;
        }

        public void ProcessClaims(Guid[] superbillUids, ObjectContext oc)
        {
            foreach (Guid superbillUid in superbillUids)
            {
                ProcessClaim(superbillUid, oc);
            }
            // The percentage goes into a local that is then discarded. Only StatusMessage changes
            // here, and the task's percentage keeps its step-1 value until Start reaches step 3.
            int x;
            SetProgress(2, "Requesting Code Validation", out x);

        }

        /// <summary>
        /// Maps the claimerroraction text to I, W or E, ignoring case. "warning" is checked first,
        /// so "Rejected with warning" becomes W. Both "rejected" and "error" give E, and a missing
        /// node or any other text gives I.
        /// </summary>
        public string TranslateErrorLevel(XmlNode error)
        {
            // I = Informational
            // W = Warning
            // E = Error
            if (error == null)
            {
                return "I";
            }
            if (error.InnerText.ToLower().Contains("warning"))
            {
                return "W";
            }
            if (error.InnerText.ToLower().Contains("rejected"))
            {
                return "E";
            }
            if (error.InnerText.ToLower().Contains("error"))
            {
                return "E";
            }

            return "I";
        }

        public bool ErrorLevelCausesReset(string errorLevel)
        {
            // An E finding resets the status at every boundary.
            if (errorLevel.Equals("E"))
            {
                return true;
            }
            if (statusChangeBoundary < 4)
            {
                return true;
            }
            // At boundary 4 (stop level W), warnings also reset. At 8, only E does, since it was
            // handled above.
            if (statusChangeBoundary == 4 && errorLevel.Equals("W"))
            {
                return true;
            }
            return false;
        }

        public void ProcessResponse(Guid superbillUid, string xmlText, ObjectContext oc)
        {
            var doc = new XmlDocument();

            // Only text starting with "<" is parsed. Anything else is recorded as a single
            // informational "Unable to perform Compliance" finding, which does not reset the
            // status unless the boundary is below 4.
            if (xmlText.StartsWith("<"))
                doc.LoadXml(xmlText);
            else //no XML response to process
            {
                CreateErrorReport(superbillUid, "Unable to perform Compliance", oc, "I");
                return;
            }
            // Walks each claim under reporterrors/file/batch, which is the same layout
            // BuildComplianceResponse produces.
            foreach (XmlNode claim in doc.SelectNodes("//reporterrors/file/batch/claim"))
            {
                if (claim != null)
                {
                    foreach (XmlNode node in claim.SelectNodes("claimerrors/claimerror"))
                    {
                        XmlNode errorMessage = node.SelectSingleNode("claimerrormsg");
                        XmlNode errorData = node.SelectSingleNode("claimerrordata");
                        XmlNode errorCode = node.SelectSingleNode("claimerrorcode");
                        XmlNode errorLevel = node.SelectSingleNode("claimerroraction");

                        // Builds the message from the prefix, then code, message and data,
                        // skipping missing parts. For example, code 12, message "Bad DX" and data
                        // "X" give "ComplianceCode: 12 Bad DX X".
                        string returnMessage = _Compliance;

                        if (errorCode != null)
                        {
                            returnMessage += "Code: " + errorCode.InnerText + " ";
                        }
                        if (errorMessage != null)
                        {
                            returnMessage += errorMessage.InnerText + " ";
                        }
                        if (errorData != null)
                        {
                            returnMessage += errorData.InnerText;
                        }
                        // The action node decides the level. A synthesized response carries
                        // "Error" and so maps to E.
                        string errorLevelTranslated = TranslateErrorLevel(errorLevel);

                        CreateErrorReport(superbillUid, returnMessage, oc, errorLevelTranslated);

                    }
                }
            }
        }

        /// <summary>
        /// Keeps a superbill only if at least one of its procedures has DontClaim = 0. Superbills
        /// with no procedures at all are dropped. Input order is kept.
        /// </summary>
        public Guid[] RemoveSuperbillsWithOnlyDontClaim(Guid[] superbillUids, ObjectContext oc)
        {
            //for now we will simply test to see if the entire superbill is set to dont claim - all procedures
            List<Guid> returnList = new List<Guid>();

            // First loop through the array of Superbill Uids
            SuperbillProcedureFactory superbillProcedureFactory =
                new SuperbillProcedureFactory(oc);

            for (int i = 0; i < superbillUids.Length; i++)
            {
                // Runs one query per superbill and counts the rows it returns.
                if (superbillProcedureFactory.Find("SuperbillUid = {0} AND DontClaim = 0", superbillUids[i]).Count > 0)
                {
                    returnList.Add(superbillUids[i]);
                }

            }

            return returnList.Cast<Guid>().ToArray();
        }

        public bool IsEmedixCurrentPayerClearinghouseForSuperbill(ObjectContext oc, Guid sbUid)
        {
            SuperbillFactory superbillFactory = new SuperbillFactory(oc);
            Superbill sb = superbillFactory.FindObject(sbUid);

            if (sb == null)
            {
                return false;
            }

            Superbill.LiabilityOwnerDeterminationEnum resultingLiabilityOwnerDetermination;

            // The current liability owner selects which account insurance applies. With a
            // determination of None, there is no payer to check.
            int? liabilityOwner = sb.GetCurrentLiabilityOwner(out resultingLiabilityOwnerDetermination);

            if (resultingLiabilityOwnerDetermination == Superbill.LiabilityOwnerDeterminationEnum.None)
            {
                return false;
            }

            // Walks account insurance, person plan, plan, carrier and electronic payer. Any
            // missing link makes the result false.
            AccountInsurance ai = sb.GetAccountInsurance((int)liabilityOwner);
            PersonInsurancePlan pip = ai == null ? null : ai.PersonInsurancePlan;
            InsurancePlan ip = pip == null ? null : pip.InsurancePlan;
            InsuranceCarrier ic = ip == null ? null : ip.InsuranceCarrier;
            ListElectronicPayer ep = ic == null ? null : ic.ElectronicPayer;

            // True only when the payer's clearinghouse is one of the two eMedix entries in
            // emedixClearinghouses.
            return ep != null && emedixClearinghouses.Contains(ep.ClaimClearingHouseUid);
        }

        /// <summary>
        /// The standard and FQHC eMedix clearinghouses. Either one qualifies a superbill for
        /// validation.
        /// </summary>
        public Guid[] emedixClearinghouses =
            new Guid[] { SystemGuid.ClaimClearingHouseEmedixUid, SystemGuid.ClaimClearingHouseEmedixFQHCUid };

        /// <summary>
        /// Keeps, in order, only superbills whose current payer routes through an eMedix
        /// clearinghouse. It calls IsEmedixCurrentPayerClearinghouseForSuperbill once per uid.
        /// </summary>
        public Guid[] RemoveSuperbillsWithoutEmedixPayer(Guid[] superbillUids, ObjectContext oc)
        {
            List<Guid> returnList = new List<Guid>();

            for (int i = 0; i < superbillUids.Length; i++)
            {
                if (IsEmedixCurrentPayerClearinghouseForSuperbill(oc, superbillUids[i]))
                {
                    returnList.Add(superbillUids[i]);
                }
            }

            return returnList.Cast<Guid>().ToArray();

        }

        private void ValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs e)
        {
            System.Xml.Schema.XmlSeverityType type = System.Xml.Schema.XmlSeverityType.Warning;
            // Parsing the literal "Error" succeeds, so the message of each event raised during
            // Validate is added to validationEvents.
            if (System.Enum.TryParse<System.Xml.Schema.XmlSeverityType>("Error", out type))
            {
                validationEvents.Add(e.Message);
            }
        }

        /// <summary>
        /// Produces the HTML summary shown when the portal does not report success. It validates
        /// the request against the 1500 encounter schema and lists any schema messages above the
        /// raw request. Any exception, such as a missing schema file or unparsable request, gives
        /// "".
        /// </summary>
        public string BuildFormattedCompliance(string status, string requestBuffer)
        {
            string response = "";
            try
            {
                // You can also create an empty XmlSchemaSet object
                // and manually add each schema object to the set. This approach
                // lets you to add specific XmlSchema objects defined in any given
                // namespace, modify the contents of the XmlSchemaSet, and even
                // re-compile the schemas after changes are made to the XmlSchemaSet.
                System.Xml.Schema.XmlSchemaSet schemas = new System.Xml.Schema.XmlSchemaSet();
#pragma warning disable CS0618 // Type or member is obsolete
                // The schema file is read from the process's current directory on every call.
                schemas.Add("", EnvironmentLib.GetCurrentDirectory() + "\\1500_Encounter.xsd");
#pragma warning restore CS0618 // Type or member is obsolete

                System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Parse(requestBuffer);

                // Validation reports problems through ValidationEventHandler instead of throwing,
                // filling validationEvents.
                doc.Validate(schemas, ValidationEventHandler);

                // With no schema messages, a short page shows only the status and the request.
                if (validationEvents.Count <= 0)
                {
                    response = string.Format("<!DOCTYPE html><html><body><h2>Compliance request was not successful<br>A status of {1} was returned<br>Please contact support<br><code>{0}</code></body></html>", requestBuffer, status);
                    return response;
                }

                response = "<!DOCTYPE html><html><body>";
                response += "<ul>";
                response += string.Format("<lh><h2>Compliance request was not successful<br>A status of {0} was returned<br>Please contact support</h2></lh>", status);

                // Each collected message becomes one list item. Messages left from earlier calls
                // on the same instance are included.
                foreach (string blah in validationEvents)
                {
                    response += "<li>" + blah + "</li>";
                }

                response += "</ul>";
                response += string.Format("<code>{0}</code>", requestBuffer);
                response += "</body></html>";

                return response;

            }
            catch (Exception)
            {
            }
            return "";

        }

        /// <summary>
        /// Sends the request buffer to eMedix in "ALL" format over the clearinghouse-credential
        /// connection. On SUCCESS it returns the compliance XML and the portal's formatted text.
        /// Otherwise it returns a one-error reporterrors document built from result.Message and
        /// fills FormattedCompliance with the local HTML summary.
        /// </summary>
        public string ScrubCodes(
            string requestBuffer, string strUrl, string strUser, string strPassword, ref string strError, out string FormattedCompliance)
        {
            strError = FormattedCompliance = string.Empty;
            var request = new cyviRix.FrameworkBO.Services.Financials.Models.RequestComplianceRequest();

            request.ClaimData = requestBuffer;
            request.Format = "ALL";
            var connectionMode = new cyviRix.FrameworkBO.Services.Financials.Models.EmedixTransactionPortalConnectionMode
            {
                Type = cyviRix.FrameworkBO.Services.Financials.Models.EmedixTransactionPortalConnectionModeTypeEnum.HttpClaimClearinghouseCredential,
                Uid = SystemGuid.ClaimClearingHouseEmedixUid
            };
            // Goes through GetEmedixPortalProxy, so a proxy set for tests replaces the real portal
            // call.
            ComplianceResponseEMEDIX result = GetEmedixPortalProxy(connectionMode).SendEmedixCompliance(request);

            if (result.Status == "SUCCESS")
            {
                FormattedCompliance = result.FormattedCompliance;
            }
            if (result.Status != "SUCCESS")
            {
                strError = "";
                
                FormattedCompliance = this.BuildFormattedCompliance(result.Status, requestBuffer);

                // Fills the synthesized error with the category "Unknown", the claim type "Not
                // Identified" and the code "Error". Its action is "Error", so ProcessResponse
                // records it as an E finding.
                return BuildComplianceResponse(result.Message, "Unknown", "Not Identified", "Error", "");
            }

            return result.Compliance;
        }

        public void SetProgress(int stepNumber, string message, out int percentCompleted)
        {
            // Maps step numbers to a percentage with integer division over four steps: 1→25, 2→50,
            // 3→75, 4→100.
            const int totalSteps = 4;

            // Specify the current value as a percentage of the progress bar...

            // stepNumber goes from 1 up to the total number of steps
            percentCompleted = (stepNumber * 100) / totalSteps;

            // Every status message is prefixed so that pollers can tell it comes from code
            // validation.
            _StatusMessage = "Code Validation: " + message;
        }

        public void SetWarningBoundary(string setting)
        {
            // Only the first letter of the setting matters. Null is treated like "I".
            if (setting == null || setting.StartsWith("I"))
            {
                showWarningBoundary = 0;
            }
            else if (setting.StartsWith("W"))
            {
                showWarningBoundary = 4;
            }
            else
            {
                showWarningBoundary = 8;
            }
        }

        public string BuildComplianceResponse(string error, string category, string type, string errorCode, string data)
        {
            string err = errorCode;
            string insideData = data;
            string message = error;
            string claimType = type;

            // Builds a reporterrors document for exactly one claim with one error. Its nesting
            // matches the paths read by ProcessResponse and ProcedureRequiresABN. The error code
            // is repeated in the errmap and the item codes, and the arguments are concatenated
            // into the markup as given.
            return @"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""yes""?>" +
                    @"<reporterrors><job><number/><submitterid/><user>n/a</user><filename>n/a</filename><rundate>now</rundate><status>0</status></job>" +
                    @"<file><batch><batchid>0</batchid><claim><claimbilledamount>0.0</claimbilledamount>" +
                    @"<claimerrors><claimerror><claimerrorcategory>" + category + "</claimerrorcategory><claimerrorcode>" + err + "</claimerrorcode>" +
                    @"<claimerrordata>" + insideData + "</claimerrordata><claimerrormsg>" + message + "</claimerrormsg><claimerroraction>Error</claimerroraction><claimerrorsubcode>0</claimerrorsubcode></claimerror></claimerrors>" +
                    @"<claimitemcount>1</claimitemcount><claimnumber>1</claimnumber><claimtype>" + claimType + "</claimtype><errmaps><errmap>" +
                    @"<claimerrorcode>" + err + "</claimerrorcode><claimerrorsubcode>0</claimerrorsubcode><controlnumber/><seq>1</seq></errmap></errmaps>" +
                    @"<items><item><billed>0.0</billed><codes>" + err + "</codes>" +
                    @"<cpt/><icd/><sdf/><sdt/><seq>1</seq><unit>1</unit></item></items>" +
                    @"<patientdob/><patientid/><payername/></claim></batch></file>" +
                    @"<summary><perclaimerror>0.0</perclaimerror><perlineerror>0.0</perlineerror><totalbatcherrors>0</totalbatcherrors>" +
                    @"<totalbillederrors>0.0</totalbillederrors><totalbilledfile>0.0</totalbilledfile><totalclaimcount>1</totalclaimcount>" +
                    @"<totalclaimerrors>0</totalclaimerrors><totalerrors>1</totalerrors><totalfileerrors>0</totalfileerrors>" +
                    @"<totalinfoeditssuppressed>0</totalinfoeditssuppressed><totalitemcount>1</totalitemcount><totalitemerrors>1</totalitemerrors>" +
                    @"</summary></reporterrors>";
        }

        public void SetStatusChangeBoundary(string setting)
        {
            // this is where to determine the error level at which to make the superbill can be invoiced
            // We are currently using 0 errors as the only means for the statuss to be changed to invoiceable
            if (setting == null)
            {
                // A missing stop level gives 8, so only E findings reset the status.
                statusChangeBoundary = 8;
                return;
            }
            if (setting.StartsWith("I"))
            {
                statusChangeBoundary = 0;
                return;
            }
            if (setting.StartsWith("W"))
            {
                statusChangeBoundary = 4;
                return;
            }
            statusChangeBoundary = 8;
        }

        /// <summary>
        /// Builds the visit's claim document into cms1500, using the visit content source and the
        /// visit XSLT.
        /// </summary>
        public void FormatVisit(Guid visitGuid, XmlDocument cms1500, ObjectContext oc)
        {
            XmlDocument xmlDocumentFactory = new XmlDocument();

            string _fields = CallContentSource(

                "FrameworkBO.Util.DataFormatters.VisitContentSource", visitFields, visitGuid, null, "", oc);

            // Passing the visit uid selects the visit stylesheet. An empty name leaves cms1500
            // unchanged.
            string xsltFileName = GetXslt(oc, Guid.Empty, visitGuid);
            // Guid the xslt that will provide the correct layout of the document
            if (string.IsNullOrEmpty(xsltFileName))
            {
                return;
            }
            // Starting value handed to the helper through returnMessage. What the helper returns
            // in its place is loaded into cms1500.
            string returnMessage = @"<item><name>abc</name></item>";
            _emedixCodeValidationServiceHelper.DoTransform(_fields, xmlDocumentFactory, ref returnMessage, xsltFileName);

            cms1500.LoadXml(returnMessage.ToString());
        }

        public void UpdateProcedureABNStatus(Guid visitUid, string responseXml, ObjectContext oc)
        {
            // A null response changes nothing. Otherwise the response must be well-formed XML, or
            // LoadXml throws.
            if (responseXml != null)
            {
                XmlDocument result = new XmlDocument();
                result.LoadXml(responseXml);

                VisitFactory factory = new VisitFactory(oc);
                Visit visit = factory.FindObject(visitUid);
                if (visit != null)
                {
                    // Brings each procedure's ABN flag in line with the response, marking
                    // saveNeeded only when a value actually changes.
                    foreach (VisitProcedure visitProcedure in visit.VisitProcedureVisit)
                    {
                        // Marks ABN Required when the response has a matching medical-necessity
                        // rejection for the procedure code.
                        if (visitProcedure.ABNStatusUid != SystemGuid.ABNRequiredUid && ProcedureRequiresABN(result, visitProcedure.Procedure.Code))
                        {
                            visitProcedure.ABNStatusUid = SystemGuid.ABNRequiredUid;
                            saveNeeded = true;
                        }

                        // A procedure marked Required with no matching rejection is set to Not
                        // Required. Other statuses with no match are left as they are.
                        if (visitProcedure.ABNStatusUid == SystemGuid.ABNRequiredUid && !ProcedureRequiresABN(result, visitProcedure.Procedure.Code))
                        {
                            visitProcedure.ABNStatusUid = SystemGuid.ABNNotRequiredUid;
                            saveNeeded = true;
                        }

                    }
                }
            }

            // we need to loop through each VisitProcedure
            // check to see if it has abn status = required
            // then check to see if it has the same ProcedureCode as one of the
            // procedures in the claim error data
            // if not, then need to change the ABN to NotRequired Uid
            // if so, need to change ABN to Required Uid
        }

        public bool ProcedureRequiresABN(XmlDocument xdoc, string procedure)
        {
            if (!string.IsNullOrEmpty(procedure))
            {
                // Scans every claimerror in the document, not only those under a particular claim.
                foreach (XmlNode claimError in xdoc.GetElementsByTagName("claimerror"))
                {
                    XmlNode xmlNodeCategory = claimError.SelectSingleNode("claimerrorcategory");
                    XmlNode xmlNodeAction = claimError.SelectSingleNode("claimerroraction");
                    XmlNode xmlNodeData = claimError.SelectSingleNode("claimerrordata");

                    // All three nodes must exist. Matching uses substrings, so a code "9921" also
                    // matches data containing "99213". The action must contain "Line Item
                    // Rejected" and the category must contain "MN-".
                    if (xmlNodeData != null &&
                        xmlNodeCategory != null &&
                        xmlNodeAction != null &&
                        xmlNodeData.InnerText.Contains("Procedure") &&
                        xmlNodeData.InnerText.Contains(procedure) &&
                        xmlNodeAction.InnerText.Contains("Line Item Rejected") &&
                        xmlNodeCategory.InnerText.Contains("MN-"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public string GetXMLFormattedDataServer(cyviRix.Framework.Interfaces.IDBContext dbCtx, string type, Guid inGuid, out string FormattedCompliance)
        {
            string response = null;
            FormattedCompliance = string.Empty;
            // Opens its own object context from the given DB context, separate from the one Scrub
            // used in StartSecureOne.
            using (ObjectContext oc = dbCtx.GetObjectContext("CodeValidationViaAlphaIIRequester", true))
            {
                try
                {
                    PracticeSettingsFactory practiceSettingsFactory = new PracticeSettingsFactory(oc);

                    // Uses the first settings row returned. No rows, or validation turned off,
                    // gives dontUseError without calling the portal.
                    IEntityObjectList<PracticeSettings> practiceSettings = practiceSettingsFactory.FindAllObjects();

                    if (practiceSettings.Count < 1)
                        return dontUseError;
                    PracticeSettings practiceSettingsX = practiceSettings[0];

                    if (practiceSettingsX.CodeValidationAtSuperbillEnabled == false)
                    {
                        return dontUseError;
                    }
                    SetWarningBoundary(practiceSettingsX.CodeValidationMinimumErrorReport);
                    SetStatusChangeBoundary(practiceSettingsX.CodeValidationErrorStopLevel);

                    XmlDocument doc = new XmlDocument();
                    // Only visits are formatted into the document before sending. Its InnerXml
                    // becomes the request buffer.
                    if (type == "Visit")
                    {
                        FormatVisit(inGuid, doc, oc);
                    }
                    string strError = string.Empty;
                    // Uses the submitter fields already on the instance. This method does not call
                    // GetProductParameters.
                    response = ScrubCodes(doc.InnerXml, codeValidationUrl, submitterId, submitterPassword, ref strError, out FormattedCompliance).ToString();
                    if (strError != string.Empty)
                    {
                        return strError;
                    }
                    // For visits, ABN flags are updated from the response and saved at once if
                    // anything changed.
                    if (type == "Visit")
                    {
                        UpdateProcedureABNStatus(inGuid, response, oc);
                        if (saveNeeded)
                        {
                            oc.SaveChanges();
                        }
                    }
                }
                finally
                {
                    oc.Dispose();
                }
                return response;
            }
        }

        public string Scrub(Guid visitUid, ObjectContext oc)
        {
            // The visit payer check in the shown code returns true, so the pre-check always goes
            // on to ScrubForDxSP.
            if (IsEmedixCurrentPayerClearinghouseForVisit(oc, visitUid) == false)
            {
                return null;
            }

            // A non-empty result is the canned error from ScrubForDxSP. An empty result becomes
            // null, which tells StartSecureOne to run the full request.
            string emedixResponse = ScrubForDxSP(visitUid, oc);
            if (!String.IsNullOrEmpty(emedixResponse))
            {
                return emedixResponse;
            }

            return null;
        }

        public string ScrubForDxSP(Guid visitUid, ObjectContext oc)
        {
            VisitFactory visitFactory = new VisitFactory(oc);
            Visit visit = visitFactory.FindObject(visitUid);

            VisitDiagnosisFactory visitDiagnosisFactory = new VisitDiagnosisFactory(oc);
            VisitDiagnosis visitDiagnosis = visitDiagnosisFactory.FindFirst("VisitUid = {0}", visitUid);

            VisitProcedureFactory visitProcedureFactory = new VisitProcedureFactory(oc);
            VisitProcedure visitProcedure = visitProcedureFactory.FindFirst("VisitUid = {0}", visitUid);

            // A visit with no diagnosis row or no procedure row gets a synthesized single-error
            // response without contacting the portal. Otherwise it returns null.
            if (visitDiagnosis == null || visitProcedure == null)
            {
                return BuildComplianceResponse("Diagnosis and Procedure are required", "Unknown", "Not Identified", "Error", "");
            }
            return null;
        }

        public bool IsEmedixCurrentPayerClearinghouseForVisit(ObjectContext oc, Guid visitUid)
        {
            // Reports every visit as routed through eMedix.
            return true;
        }

        public string GetXslt(ObjectContext oc, Guid sbUid, Guid visitUid)
        {
            // code Validation test file
            if (visitUid != Guid.Empty)
            {
                // Any non-empty visit uid selects the visit stylesheet, whatever the superbill uid
                // is.
                return "ProduceAlphaIIVisitDocument_V2.xslt";
            }

            // The superbill stylesheet is the default when no visit uid is given.
            return "ProduceAlphaIISuperbillDocument_V2.xslt";
        }

        #endregion
    }
}
