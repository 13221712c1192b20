/*
 * Pulls claim responses from the eMedix transaction portal, records each one against its matching
 * superbill, and archives it on the portal. ConsumeAll keeps requesting every response and, for
 * each one returned, calls ConsumeResponse and then ArchiveResponse. ConsumeResponse opens an
 * object context, logs the response, and finds the superbill whose ExternalID equals the
 * response's original trace number. It then updates the superbill's status and builds one report
 * header plus one report row per detail, saving only when report creation succeeds. An exception
 * turns into a claim-error message saved in a separate context. A parallel set of overloads takes
 * IEmedixResponse for claim-status replies, and every portal call blocks on its async task.
 */
namespace FrameworkBO.Server.Financials.Clearinghouse.eMedix
{
    #region USINGS
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Neo.Core;
    using Neo.Framework;

    using log4net;

    using cyviRix.Framework.Util;
    using cyviRix.FrameworkBO.Interfaces;
    using cyviRix.Prm.BusinessObject;
    using cyviRix.Framework.Interfaces;
    using cyviRix.FrameworkBO.Services.Financials.Interfaces;
    using cyviRix.FrameworkBO.TransactionPortal;
    using cyviRix.FrameworkBO.Services.Financials.Models;
    #endregion USINGS

    public class EmedixRequestResponsesService :
        IEmedixRequestResponsesService
    {
        #region VARIABLES/CONSTANTS

        /// <summary>
        /// Shared logger; logMessage writes to it only when debug logging is enabled.
        /// </summary>
        protected ILog logger = Logging.MyLogger;

        /// <summary>
        /// Portal client used to request and archive responses.
        /// </summary>
        private IEmedixTransactionPortalService _emedixTransactionPortalService;
        /// <summary>
        /// Source of the object contexts that each method opens and disposes itself.
        /// </summary>
        private IAppServerDbContext _appServerDbContext;

        /// <summary>
        /// Fixed report number stamped on every report header created here.
        /// </summary>
        private const string ReportDetails_ReportNumber = "Response";

        /// <summary>
        /// CreateReportRow sets the flag to "I" when a detail has no error code and to "E"
        /// otherwise.
        /// </summary>
        private const string ErrorFlagInformation = "I";
        private const string ErrorFlagError = "E";
        private const string ErrorFlagWarning = "W";


        #endregion VARIABLES/CONSTANTS
        #region CONSTRUCTORS

        /// <summary>
        /// Stores the injected portal client and database context; no other setup happens here.
        /// </summary>
        public EmedixRequestResponsesService(IEmedixTransactionPortalService emedixTransactionPortalService
            , IAppServerDbContext appServerDbContext)
        {
            _emedixTransactionPortalService = emedixTransactionPortalService;
            _appServerDbContext = appServerDbContext;
        }

        #endregion CONSTRUCTORS

        #region IEmedixRequestResponsesService vmethods
        /// <summary>
        /// Archives specified resonse id in Emedix
        /// </summary>
        /// <param name="connectionMode"></param>
        /// <param name="responseId"></param>
        /// <returns></returns>
        public bool ArchiveResponse(
            EmedixTransactionPortalConnectionMode connectionMode
            , long? responseId)
        {
            // The id is passed to the portal as given, including null.
            var archiveResponse = new EmedixArchiveResponseRequest()
            {
                ResponseId = responseId
            };
            var responseTask = _emedixTransactionPortalService.ArchiveResponseAsync(connectionMode, archiveResponse);
            // Wait blocks the caller until the portal answers; a failed task surfaces here as an
            // AggregateException, before Result is read.
            responseTask.Wait();
            
            // return the result
            return responseTask.Result.Success;
        }

        /// <summary>
        /// If an error code exists the report status is "New";
        /// If not, the report status is configuration driven.
        /// </summary>
        private bool? automaticallyMarkAsReviewed;
        /// <summary>
        /// Chooses the status for a report row: any non-empty error code gives New; otherwise the
        /// product parameter decides between New and Reviewed. For example, "A7" gives New, and
        /// null gives Reviewed only when the parameter is true. The parameter is looked up once per
        /// service instance, so later changes to it are not seen by the same instance.
        /// </summary>
        public Guid CalculateClaimReportStatus(string errorCode)
        {
            if (!string.IsNullOrEmpty(errorCode))
            {
                return SystemGuid.ClaimReportStatusNewUid;
            }

            // IsInformationResponseReviewed does a db lookup - cache it for consecutive calls
            if (!automaticallyMarkAsReviewed.HasValue) automaticallyMarkAsReviewed = IsInformationResponseReviewed();

            // A false lookup result, cached as false, keeps informational rows at New.
            if (!automaticallyMarkAsReviewed.GetValueOrDefault())
            {
                return SystemGuid.ClaimReportStatusNewUid;
            }

            return SystemGuid.ClaimReportStatusReviewedUid;
        }

        /// <summary>
        /// Requests all responses and consumes and archives each of them,
        /// repeating until no more responses are returned or maxTries is reached.
        /// </summary>
        /// <param name="connectionMode"></param>
        /// <param name="maxTries">Each request may return multiple responses - a hard-coded limit prevents hang on odd-data</param>
        public void ConsumeAll(
            EmedixTransactionPortalConnectionMode connectionMode
            , int maxTries = 25          // safety limit 
            )
        {
            // The same request object, asking for responses of every status, is reused on each
            // pass.
            var requestResponse = new RequestResponseRequest()
            {
                ResponseStatus = ResponseStatusEnum.All
            };
            // tries++ < maxTries allows at most maxTries requests, 25 by default; a maxTries of
            // zero or less makes no request at all.
            int tries = 0;
            while (tries++ < maxTries)
            {
                var responseTask = _emedixTransactionPortalService.RequestResponsesAsync(connectionMode, requestResponse);
                responseTask.Wait();

                var x = responseTask.Result.Responses;
                // Only a null list ends the loop early; an empty list leads to another request
                // until the limit is reached.
                if (x == null) return;
                foreach (var response in x)
                {
                    // ArchiveResponse runs whatever ConsumeResponse returns, including false for
                    // an unknown superbill or a caught exception.
                    ConsumeResponse(response);
                    ArchiveResponse(connectionMode, response.ResponseId);
                }
            }
        }

        /// <summary>
        /// Consumes emedix response and updates database and server file system
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public bool ConsumeResponse(cyviRix.FrameworkBO.TransactionPortal.Response response)
        {
            bool result = false;
            // One context per response, so the status change and the report rows are saved
            // together or not at all.
            using (var oc = _appServerDbContext.GetDefaultObjectContext("EmedixRequestResponsesService.ConsumeResponse"))
            {
                // logResponse does its own superbill lookup, separate from the one below.
                logResponse(oc, response);

                //finds the superbill
                Superbill sb = GetSuperbill(oc, response);
                // Without a matching superbill nothing is written and false is returned.
                if (sb == null) return false;

                try
                {
                    //update supebill status
                    result = UpdateSuperbillStatus(sb, response);

                    //create reports
                    result = CreateReportData(response, oc, sb);

                    //save superbill
                    if (result) oc.SaveChanges(true);
                }
                catch (Exception ex)
                {
                    // The error message is written through a fresh context, and the unsaved
                    // changes in oc are dropped when its using block ends.
                    AddMessageClaimError(sb, response, ex);
                    return false;
                }
            }
            return result;
        }

        /// <summary>
        /// Records a failure as a new claim-error message. The message is linked to the superbill,
        /// given the response id and text as a note, and routed to the user or group named in the
        /// practice settings. The exception text becomes its header, and the message is saved in
        /// its own context.
        /// </summary>
        public MessageClaimError AddMessageClaimError(Superbill sb, cyviRix.FrameworkBO.TransactionPortal.Response response, Exception ex)
        {
            using (var oc = _appServerDbContext.GetDefaultObjectContext("EmedixRequestResponsesService.ConsumeResponse"))
            {
                var practiceSettings = PracticeSettings.GetPracticeSettings(oc);

                Message m = new MessageFactory(oc).CreateObject();
                m.MessageTypeUid = MessageClaimError.MessageType;
                m.MessageSubTypeUid = SystemGuid.ResponseRequestErrorsSubType;
                // The claim-error record is created under the message's uid, and the
                // MessageClaimErrorMessage read below depends on that record.
                new MessageClaimErrorFactory(m.Context).CreateObject(m.MessageUid);
                m.MessageStatusUid = SystemGuid.MessageStatusNew;

                MessageClaimError messageClaimError = m.MessageClaimErrorMessage;
                messageClaimError.SuperbillUid = sb.SuperbillUid;
                var note = $"{response.ResponseId} {response.ResponseMsg}";
                messageClaimError.AppendNote(note);

                m.AddAssignedToUserOrGroup(practiceSettings.RouteClaimErorrMessageToUserGroupUid);
                // Keeps the last 8000 characters rather than the first: a 9000-character message
                // keeps characters 1000 to 8999.
                string Exception = ex.Message.Length > 8000 ? ex.Message.Substring(ex.Message.Length - 8000) : ex.Message;
                m.Header = Exception;
                oc.SaveChanges(true);
                return messageClaimError;
            }
        }

        /// <summary>
        /// Consumes emedix response for claim status and updates database and server file system
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public bool ConsumeResponseForClaimStatus(IEmedixResponse response, out string message)
        {
            // Stays empty on success; on failure it holds the reason.
            message = string.Empty;
            using (var oc = _appServerDbContext.GetDefaultObjectContext("EmedixRequestResponsesService.ConsumeResponse"))
            {
                //finds the superbill
                Superbill sb = GetSuperbill(oc, response);
                if (sb == null)
                {
                    message = "Unable to find Superbill: " + response.SuperbillExternalId;
                    return false;
                }

                // Sets the claim-status status unconditionally, without the Complete and Pending
                // Patient Payment guards of UpdateSuperbillStatus(sb, Guid).
                UpdateSuperbillStatusForClaimStatus(sb, response);

                //create reports
                if (!CreateReportData(response, oc, sb))
                {
                    message = "Unable to create report data";
                    return false;
                }

                //save superbill
                oc.SaveChanges(true);
            }
            return true;
        }

        /// <summary>
        /// Creates the report details and a report row for each response detail.
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public bool CreateReportData(
            cyviRix.FrameworkBO.TransactionPortal.Response response
            , Neo.Core.ObjectContext oc
            , Superbill sb)
        {
            // Creates the report header first, because every row stores the header's uid.
            var erd = CreateReportDetails(response, oc);
            if (!CreateReportRows(response, erd, sb, oc))
            {
                return false;
            }
            return true;
        }

        public bool CreateReportData(
            IEmedixResponse response
            , Neo.Core.ObjectContext oc
            , Superbill sb)
        {
            // When the rows fail, the header already created in oc is left unsaved because the
            // caller returns without saving.
            var erd = CreateReportDetails(response, oc);
            if (!CreateReportRows(response, erd, sb, oc))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set report details based on consumed response: total claims counter(based on the number of response Details rows) and accepted calims.
        /// </summary>
        /// <param name="oc"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public eReportDetails CreateReportDetails(cyviRix.FrameworkBO.TransactionPortal.Response response, Neo.Core.ObjectContext oc)
        {
            eReportDetails erd = new eReportDetailsFactory(oc).CreateObject();
            // Import and process dates both come from the response date via GetFileDateAsNowTime.
            erd.importDate = EDI837Xmitter.EmedixProcessor.GetFileDateAsNowTime(response.ResponseDate);
            erd.messageProcessDate = erd.importDate;
            erd.reportNumber = ReportDetails_ReportNumber;
            // Totals and accepted counters start at zero, and the row creation in this class does
            // not increment them.
            erd.totalCharge = erd.totalClaims = 0;
            erd.acceptedCharges = erd.acceptedClaims = 0;
            return erd;
        }

        public eReportDetails CreateReportDetails(cyviRix.FrameworkBO.Services.Financials.Interfaces.IEmedixResponse response, Neo.Core.ObjectContext oc)
        {
            eReportDetails erd = new eReportDetailsFactory(oc).CreateObject();
            erd.importDate = EDI837Xmitter.EmedixProcessor.GetFileDateAsNowTime(response.ResponseDate);
            erd.messageProcessDate = erd.importDate;
            erd.reportNumber = ReportDetails_ReportNumber;
            erd.totalCharge = erd.totalClaims = 0;
            erd.acceptedCharges = erd.acceptedClaims = 0;
            return erd;
        }

        /// <summary>
        /// Returns a labelled fragment with a leading space: ("Error Code", "A1") gives " Error
        /// Code: A1". Null or empty data gives "", so absent fields vanish from the message.
        /// </summary>
        public string FormatDetailInfo(string item, string ItemData)
        {
            if (string.IsNullOrEmpty(ItemData)) return "";
            return " " + item + ": " + ItemData;
        }

        public string CreateErrorDescriptionMsg(cyviRix.FrameworkBO.TransactionPortal.ResponseDetail detail)
        {
            // Builds the detail text, a blank line, then each non-empty field in turn;
            // Convert.ToString of a null nullable number gives "", so those labels are omitted.
            var msg = detail.DetailMsg + "\r\n\r\n";
            msg += FormatDetailInfo("Error Code", detail.ErrorCode);
            msg += FormatDetailInfo("ErrorComponent", detail.ErrorComponent);
            msg += FormatDetailInfo("ErrorData", detail.ErrorData);
            msg += FormatDetailInfo("ErrorField", detail.ErrorField);
            msg += FormatDetailInfo("Error Loop", detail.ErrorLoop);
            msg += FormatDetailInfo("Error Segment", detail.ErrorSeg);
            msg += FormatDetailInfo("Error Segment Index", Convert.ToString(detail.ErrorSegIndex));
            msg += FormatDetailInfo("Error Segment Line Number", Convert.ToString(detail.SegLineNbr));
            return msg;
        }

        public string CreateErrorDescriptionMsg(IEmedixResponseDetail detail)
        {
            var msg = detail.DetailMsg + "\r\n\r\n";
            msg += FormatDetailInfo("Error Code", detail.ErrorCode);
            msg += FormatDetailInfo("ErrorComponent", detail.ErrorComponent);
            msg += FormatDetailInfo("ErrorData", detail.ErrorData);
            msg += FormatDetailInfo("ErrorField", detail.ErrorField);
            msg += FormatDetailInfo("Error Loop", detail.ErrorLoop);
            msg += FormatDetailInfo("Error Segment", detail.ErrorSeg);
            msg += FormatDetailInfo("Error Segment Index", Convert.ToString(detail.ErrorSegIndex));
            msg += FormatDetailInfo("Error Segment Line Number", Convert.ToString(detail.SegLineNbr));
            return msg;
        }

        /// <summary>
        /// Names compared by Enum.GetName against the upper-cased status strings sent by the
        /// portal.
        /// </summary>
        private enum ResponseStatus
        {
            ACCEPTED, REJECTED, PENDING, FORWARDED, INFORMATIONAL, UNKNOWN, ERRORED
        }

        /// <summary>
        /// Gives an empty error code a fallback taken from the response status. ("", "Rejected")
        /// gives "REJECTED", ("", "Accepted") gives "", and ("X1", "Rejected") keeps "X1". A
        /// filled-in code later makes the row's status New and its flag "E".
        /// </summary>
        public string CalculateErrorCodeForResponseStatus(string errorCode, string responseStatus)
        {
            // If there is a specific error code,don't use the fallback.
            if (!string.IsNullOrEmpty(errorCode)) return errorCode;

            // Returns the original null or empty code unchanged.
            if (string.IsNullOrEmpty(responseStatus)) return errorCode;
            var rejected = Enum.GetName(typeof(ResponseStatus), ResponseStatus.REJECTED);
            if (responseStatus.ToUpper() == rejected) return rejected;
            // else not important at this time
            return errorCode;
        }

        public bool CreateReportRow(Neo.Core.ObjectContext oc, eReportDetails erd, Superbill sb, cyviRix.FrameworkBO.TransactionPortal.ResponseDetail detail)
        {
            eReportRows eri = new eReportRowsFactory(oc).CreateObject();
            eri.eReportDetailUid = erd.eReportDetailUid;
            // Status and flag both follow the error code, so rows with a code are New and flagged
            // "E".
            eri.ClaimReportStatusUid = this.CalculateClaimReportStatus(detail.ErrorCode);
            eri.providerUid = sb.ClaimingProviderUid.ToString();
            eri.superbillUid = sb.SuperbillUid;
            eri.patientUid = sb.PatientUid;
            eri.errorDescription = this.CreateErrorDescriptionMsg(detail);
            string truncatedPayerName;
            // The payer lookup searches again for the superbill by ExternalID instead of using sb
            // directly.
            Guid payerUid = GetPayerUid(sb.ExternalID, oc, out truncatedPayerName);
            eri.payerName = truncatedPayerName;
            // Guid.Empty means the lookup stopped early; the carrier is then left unset and the
            // payer name is "".
            if (payerUid != Guid.Empty) eri.InsuranceCarrierUid = payerUid;
            
            eri.errorFlag = string.IsNullOrEmpty(detail.ErrorCode) ? ErrorFlagInformation : ErrorFlagError;
            return true;
        }

        public bool CreateReportRow(Neo.Core.ObjectContext oc, eReportDetails erd, Superbill sb, IEmedixResponseDetail detail)
        {
            eReportRows eri = new eReportRowsFactory(oc).CreateObject();
            eri.eReportDetailUid = erd.eReportDetailUid;
            eri.ClaimReportStatusUid = this.CalculateClaimReportStatus(detail.ErrorCode);
            eri.providerUid = sb.ClaimingProviderUid.ToString();
            eri.superbillUid = sb.SuperbillUid;
            eri.patientUid = sb.PatientUid;
            eri.errorDescription = this.CreateErrorDescriptionMsg(detail);
            string truncatedPayerName;
            Guid payerUid = GetPayerUid(sb.ExternalID, oc, out truncatedPayerName);
            eri.payerName = truncatedPayerName;
            if (payerUid != Guid.Empty) eri.InsuranceCarrierUid = payerUid;

            eri.errorFlag = string.IsNullOrEmpty(detail.ErrorCode) ? ErrorFlagInformation : ErrorFlagError;
            return true;
        }

        /// <summary>
        /// Create an eReportRows for each consumed response
        /// </summary>
        /// <param name="response"></param>
        /// <param name="erd"></param>
        /// <param name="sb"></param>
        /// <param name="oc"></param>
        /// <returns></returns>
        public bool CreateReportRows(
            cyviRix.FrameworkBO.TransactionPortal.Response response
            , eReportDetails erd
            , Superbill sb
            , Neo.Core.ObjectContext oc)
        {
            // A response without details gets one synthetic detail carrying ResponseMsg, so every
            // response produces at least one row; this changes the response object itself.
            if (response.ResponseDetails == null)
            {
                response.ResponseDetails = new cyviRix.FrameworkBO.TransactionPortal.ResponseDetail[1];
                ResponseDetail responseDetail = new ResponseDetail()
                {
                    DetailMsg = response.ResponseMsg,
                    ErrorCode = null,
                    ErrorComponent = null,
                    ErrorData = null,
                    ErrorField = null,
                    ErrorLoop = null,
                    ErrorSeg = null,
                    ErrorSegIndex = null,
                    SegLineNbr = null
                };
                response.ResponseDetails[0] = responseDetail;
            }

            foreach (var detail in response.ResponseDetails)
            {
                // The error code is rewritten on the detail before its row is built, so a rejected
                // response with blank codes yields New rows flagged "E".
                detail.ErrorCode = this.CalculateErrorCodeForResponseStatus(detail.ErrorCode, response.ResponseStatus);
                CreateReportRow(oc, erd, sb, detail);
            }
            return true;
        }

        public bool CreateReportRows(
            cyviRix.FrameworkBO.Services.Financials.Interfaces.IEmedixResponse response
            , eReportDetails erd
            , Superbill sb
            , Neo.Core.ObjectContext oc)
        {
            // Unlike the Response overload, missing details are not replaced; no rows are created
            // and false is returned.
            if (response.ResponseDetails == null)
            {
                return false;
            }

            foreach (var detail in response.ResponseDetails)
            {
                CreateReportRow(oc, erd, sb, detail);
            }
            return true;
        }

        /// <summary>
        /// Walks superbill, then aggregate, then the account insurance for the current carrier,
        /// then the plan's carrier uid. It returns Guid.Empty when any of the first three is
        /// missing, and payerName stays "" unless the carrier's Corporation is found.
        /// </summary>
        public Guid GetPayerUid(string sbID, Neo.Core.ObjectContext oc, out string payerName)
        {
            payerName = "";
            // The id is trimmed before matching ExternalID.
            Superbill sb = new SuperbillFactory(oc).FindFirst("ExternalID = {0}", sbID.Trim());
            if (sb == null)
            {
                return Guid.Empty;
            }
            var aggregate = new SuperbillAggregateFactory(oc).FindObject(sb.SuperbillUid);
            if (aggregate == null)
            {
                return Guid.Empty;
            }
            AccountInsurance ac = sb.GetAccountInsurance(aggregate.CurrentCarrier);
            if (ac == null)
            {
                return Guid.Empty;
            }

            Guid InsuranceCarrierUid = ac.PersonInsurancePlan.InsurancePlan.InsuranceCarrierUid;
            Corporation c = new CorporationFactory(oc).FindObject(InsuranceCarrierUid);
            if (c != null)
            {
                // The name is cut to 50 characters; the carrier uid is returned even when no
                // Corporation was found.
                payerName = Truncate(c.Name, 50);
            }

            return InsuranceCarrierUid;
        }

        public Superbill GetSuperbill(Neo.Core.ObjectContext oc, cyviRix.FrameworkBO.TransactionPortal.Response response)
        {
            // Matches the response's OrigTraceNbr against ExternalID and takes the first match.
            return new SuperbillFactory(oc).FindFirst("ExternalID = {0}", response.OrigTraceNbr);
        }

        public Superbill GetSuperbill(Neo.Core.ObjectContext oc, IEmedixResponse response)
        {
            // Claim-status responses carry the external id directly.
            return new SuperbillFactory(oc).FindFirst("ExternalID = {0}", response.SuperbillExternalId);
        }

        /// <summary>
        /// True only when the product parameter exists and its BoolValue is set; a missing
        /// parameter means false. It opens its own context on each call, so
        /// CalculateClaimReportStatus caches the result.
        /// </summary>
        public bool IsInformationResponseReviewed()
        {
            using (var oc = _appServerDbContext.GetDefaultObjectContext("EmedixRequestResponsesService.ConsumeResponse"))
            {
                var productParameter = new ListProductParameterFactory(oc)
                    .FindObject(SystemGuid.ProductParameterInfoResponseReviewed);
                if (productParameter != null && productParameter.BoolValue)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Maps the portal status, compared case-insensitively, to a superbill status. REJECTED or
        /// ERRORED gives Rejected; FORWARDED, ACCEPTED, or a message containing "Claim Forwarded
        /// To" gives Succeeded. True means a target was chosen even if the superbill refused it;
        /// for example, "Pending" with "claim forwarded to payer" becomes Succeeded.
        /// </summary>
        public bool UpdateSuperbillStatus(Superbill sb, cyviRix.FrameworkBO.TransactionPortal.Response response)
        {
            if (response == null || string.IsNullOrEmpty(response.ResponseStatus))
                return false;

            if (sb != null)
                logMessage("RESPONSE UpdateSuperbillStatus(A) " + response.ResponseStatus.ToUpper() + " Superbill " + sb.ExternalID);

            // Rejection is checked first, so an ERRORED response whose message mentions forwarding
            // still becomes Rejected.
            if (response.ResponseStatus.ToUpper() == Enum.GetName(typeof(ResponseStatus), ResponseStatus.REJECTED)
                || response.ResponseStatus.ToUpper() == Enum.GetName(typeof(ResponseStatus), ResponseStatus.ERRORED))
            {
                if (sb != null) logMessage("RESPONSE Updating Superbill " + sb.ExternalID + " to REJECTED");
                UpdateSuperbillStatus(sb, SystemGuid.ListSuperbillStatus_Rejected);
                return true;

            }

            // A null message becomes empty so the Contains check below cannot throw; this also
            // changes the response object.
            if (string.IsNullOrEmpty(response.ResponseMsg))
                response.ResponseMsg = string.Empty;

            if (response.ResponseStatus.ToUpper() == Enum.GetName(typeof(ResponseStatus), ResponseStatus.FORWARDED)
                || response.ResponseStatus.ToUpper() == Enum.GetName(typeof(ResponseStatus), ResponseStatus.ACCEPTED)
                || response.ResponseMsg.ToUpper().Contains("Claim Forwarded To".ToUpper()) )
            {
                if (sb != null) logMessage("RESPONSE Updating Superbill " + sb.ExternalID + " to SUCCEEDED");
                UpdateSuperbillStatus(sb, SystemGuid.ListSuperbillStatus_Succeeded);
                return true;
            }

            // Other statuses, such as PENDING, leave the superbill unchanged.
            return false;
        }

        /// <summary>
        /// Applies a new status unless the superbill is already Complete or Pending Patient
        /// Payment; in those cases it returns false and changes nothing.
        /// </summary>
        public bool UpdateSuperbillStatus(Superbill sb, Guid sbStatusUid)
        {
            if (sb == null) return false;

            logMessage("RESPONSE UpdateSuperbillStatus(B) old: " + sb.SuperbillStatusUid.ToString()
                + " "
                + sb.SuperbillStatus.Name
                + " new: " + sbStatusUid.ToString());

            if (sb.SuperbillStatusUid == SystemGuid.ListSuperbillStatus_Complete) return false;

            // no more data comes for these claims
            if (sb.SuperbillStatusUid == SystemGuid.ListSuperbillStatus_Pending_Patient_Payment)
                return false;

            // Only the context's copy changes here; it is persisted when the caller saves.
            sb.SuperbillStatusUid = sbStatusUid;
            return true;
        }

        /// <summary>
        /// Requires both arguments; it then sets the claim-status-response status regardless of the
        /// current one.
        /// </summary>
        public bool UpdateSuperbillStatusForClaimStatus(Superbill sb, IEmedixResponse response)
        {
            if (response == null)
                return false;

            if (sb == null) return false;

            sb.SuperbillStatusUid = SystemGuid.ListSuperbillStatus_ClaimStatusResponse;
            return true;

        }

        /// <summary>
        /// Null or empty strings are returned unchanged; ("ABCDEF", 3) gives "ABC".
        /// </summary>
        public string Truncate(string original, int length)
        {
            if (string.IsNullOrEmpty(original)) return original;
            if (original.Length > length) return original.Substring(0, length);
            return original;
        }

        private void logMessage(string Message)
        {
            // The check avoids the Debug call when debug output is off, but the message string is
            // still built by each caller.
            if (logger.IsDebugEnabled)
                logger.Debug(Message);
        }

        /// <summary>
        /// Writes a debug trace of the response: the superbill id and status ("NOT FOUND"/"NONE"
        /// when unmatched), the header fields, and each detail numbered from 1.
        /// </summary>
        private void logResponse(ObjectContext oc, cyviRix.FrameworkBO.TransactionPortal.Response response)
        {
            var sb = GetSuperbill(oc, response);
            var sid = "NOT FOUND"; var status = "NONE";
            if (sb != null)
            {
                sid = sb.ExternalID;
                status = sb.SuperbillStatus.Name;
            }
            logMessage("RESPONSE Consuming Response for Superbill " + sid + "  Current Status: " + status);

            var msg = "RESPONSE ";
            msg += FormatDetailInfo(" ResponseDate", response.ResponseDate);
            msg += FormatDetailInfo(" ResponseId", response.ResponseId.ToString());
            msg += FormatDetailInfo(" ResponseMsg", response.ResponseMsg);
            msg += FormatDetailInfo(" ResponseStatus", response.ResponseStatus);
            msg += FormatDetailInfo(" ResponseType", response.ResponseType);
            logMessage(msg);

            int c = 0;
            if (response.ResponseDetails == null)
            {
                logMessage("RESPONSE " + sid + "  Response Details: NULL");
                // Returns after noting the null details; ConsumeResponse carries on and
                // CreateReportRows later replaces them.
                return;
            }
            foreach (var detail in response.ResponseDetails)
            {
                c++;

                msg = string.Format("RESPONSE DETAIL({0})", c);
                msg += FormatDetailInfo(" DetailMsg", detail.DetailMsg);
                msg += FormatDetailInfo(" ErrorCode", detail.ErrorCode);
                msg += FormatDetailInfo(" ErrorComponent", detail.ErrorComponent);
                msg += FormatDetailInfo(" ErrorData", detail.ErrorData);
                msg += FormatDetailInfo(" ErrorField", detail.ErrorField);
                msg += FormatDetailInfo(" ErrorLoop", detail.ErrorLoop);
                msg += FormatDetailInfo(" ErrorSeg", detail.ErrorSeg);
                // ToString on a null nullable gives "", so FormatDetailInfo omits the field.
                msg += FormatDetailInfo(" ErrorSegIndex", detail.ErrorSegIndex.ToString());
                msg += FormatDetailInfo(" SegLineNbr", detail.SegLineNbr.ToString());
                logMessage(msg);
            }
        }

        #endregion IEmedixRequestResponsesService vmethods
    }
}
