/*
 * Requests the claim status of one superbill from the clearinghouse portal and turns the reply
 * into a ProcessClaimStatusResponse. The request goes out as an X12 276 inquiry and the reply
 * comes back as a 277. Both public processing methods take the same path: check the portal's
 * submission mode, load the superbill, switch to the DEMO payer in test-loop mode when needed,
 * build and archive the 276, wait for the portal call, archive the 277, write a superbill note and
 * filing dates, then parse and consume the reply. Other helpers choose the payer identifier a
 * superbill is checked against and report whether any active carrier is set up for status checks.
 * Archiving and note writing each save in their own object context, apart from the read context
 * that serves the request.
 */
using AppService.Core;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Financials.Interfaces;
using cyviRix.FrameworkBO.Services.Financials.Models;
using cyviRix.FrameworkBO.Services.Financials.Models.EdiDocuments;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FrameworkBO.Server.Financials.Clearinghouse.eMedix
{
    public class EmedixClaimStatusService : IEmedixClaimStatusService
    {
        /// <summary>
        /// Dependencies are injected once and kept for the service's lifetime. The db context opens
        /// object contexts, the portal service sends requests and reports the submission mode, the
        /// request-responses service consumes a parsed 277, and the settings service supplies code
        /// details to the 277 parser.
        /// </summary>
        private readonly IAppServerDbContext _appServerDbContext;
        private readonly IEmedixTransactionPortalService _emedixTransactionPortalService;
        private readonly IEmedixRequestResponsesService _emedixRequestResponsesService;
        private readonly IEmedixTransactionPortalSettingsService _emedixTransactionPortalSettingsService;

        public EmedixClaimStatusService(
            IAppServerDbContext appServerDbContext,
            IEmedixTransactionPortalService emedixTransactionPortalService,
            IEmedixRequestResponsesService emedixRequestResponsesService,
            IEmedixTransactionPortalSettingsService emedixTransactionPortalSettingsService)
        {
            _appServerDbContext = appServerDbContext;
            _emedixTransactionPortalService = emedixTransactionPortalService;
            _emedixRequestResponsesService = emedixRequestResponsesService;
            _emedixTransactionPortalSettingsService = emedixTransactionPortalSettingsService;
        }

        /// <summary>
        /// Runs the full 276/277 round trip for the superbill named in
        /// request.ClaimStatusPayerCheckDetails. Success stays false unless the 277 is parsed and
        /// consumed. Every early exit, including an inactive portal or a failed call, returns with
        /// Message set to the reason.
        /// </summary>
        public ProcessClaimStatusResponse ProcessClaimStatus(ProcessClaimStatusRequest request)
        {
            // The response starts out unprocessed with an empty external ID. Each early return
            // below hands back this object with only Message changed.
            var response = new ProcessClaimStatusResponse { Success = false, Message = "Unprocessed", SuperbillExternalId = string.Empty };

            // Both the submission-mode check and the send below use this connection mode, keyed to
            // the clearinghouse's system uid.
            var connectionMode = new EmedixTransactionPortalConnectionMode { Type = EmedixTransactionPortalConnectionModeTypeEnum.EmedixClaimMgmtEmail, Uid = SystemGuid.ClaimClearingHouseEmedixUid };
            var submissionMode = _emedixTransactionPortalService.GetSubmissionMode(connectionMode);
            // The inactive check runs before any object context is opened, so nothing is read,
            // archived or noted when the portal is off.
            if (submissionMode == SubmissionModeEnum.NotActive)
            {
                response.Message = "eMedix Clearinghouse Inactive";
                return response;
            }

            using (var objectContext = _appServerDbContext.GetDefaultObjectContext("EmedixClaimStatusService.ProcessClaimStatus"))
            {
                var payerDetails = request.ClaimStatusPayerCheckDetails;
                var superbill = GetSuperbill(objectContext, payerDetails.SuperbillUid);
                // The external ID is copied into the response at once, so later failure returns
                // still say which superbill they concern.
                response.SuperbillExternalId = superbill.ExternalID;

                // In test-loop mode the payer is forced to "DEMO" unless the TestFTPHTTPS plug-in
                // setting contains "demotransportal" in any letter case. An empty setting also
                // forces "DEMO". This writes to the request's own payer-details object, so the
                // caller sees the change.
                if (submissionMode == SubmissionModeEnum.ProductionTestFileDataLoop)
                {
                    var testFTPHTTPS = new PlugInSettingsFactory(objectContext).FindFirst("ClaimClearingHouseUid = {0} AND Name = {1}", SystemGuid.ClaimClearingHouseEmedixUid, "TestFTPHTTPS");
                    if (string.IsNullOrEmpty(testFTPHTTPS.Value) || !testFTPHTTPS.Value.ToLower().Contains("demotransportal"))
                    {
                        payerDetails.PayerIdentifier = "DEMO";
                    }
                }

                // The 276 is built from the superbill and the possibly overridden payer details.
                // It is turned into ASCII bytes once, and the same bytes are both archived and
                // sent.
                var document276 = BuildEdi276Transaction(superbill, payerDetails);
                var claimContents = Encoding.ASCII.GetBytes(document276.ToEdiString());

                // The 276 is archived before the portal call, in its own saved context, so it
                // stays on record even when the call fails.
                ArchiveDocumentIntoDownloadedFiles("276", claimContents);

                var emedixRequest = new EmedixSendClaimStatusRequest
                {
                    PayerCode = payerDetails.PayerIdentifier,
                    Attachment = claimContents
                };

                // The async portal call is blocked on with Wait(), which makes this method
                // synchronous for its caller.
                var callResult = _emedixTransactionPortalService.SendClaimStatusRequestANSIAsync(connectionMode, emedixRequest);
                callResult.Wait();
                var emedixResponse = callResult.Result;

                // On a failed call the method returns before any note or filing date is written,
                // so the superbill is marked only after the portal accepts the request.
                if (!emedixResponse.Success)
                {
                    response.Message = "Failure in call to eMedix: " + emedixResponse.Message;
                    return response;
                }

                // This runs only for a test-loop DEMO request with a reply. The fixed reference
                // value in the reply's BHT segment is replaced with this superbill's external ID,
                // which is the ReferenceIdentification sent in the 276. The later processing of
                // the reply then sees this superbill's ID.
                if (submissionMode == SubmissionModeEnum.ProductionTestFileDataLoop && payerDetails.PayerIdentifier == "DEMO" && emedixResponse.RetVal != null)
                {
                    emedixResponse.RetVal = Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(emedixResponse.RetVal).Replace("BHT*0010*08*724700347", "BHT*0010*08*" + superbill.ExternalID));
                }

                // The note and filing dates are saved before the 277 is parsed, so they stay
                // recorded even if parsing or consuming fails later.
                AddSuperbillNoteAndUpdateFilingDate(superbill.Context, superbill.SuperbillUid, payerDetails.PayerName);
                ArchiveDocumentIntoDownloadedFiles("277", emedixResponse.RetVal);

                var emedix277Content = Encoding.ASCII.GetString(emedixResponse.RetVal);

                // Parsing, consuming and the success message are all handled by
                // ProcessClaimStatusSendResponseContent.
                return ProcessClaimStatusSendResponseContent(response, emedix277Content);
            }
        }

        /// <summary>
        /// Follows the same steps as ProcessClaimStatus but calls the portal's CSI report
        /// operation, and also fills FormattedHTML for display. Whether FormattedHTML is set
        /// depends on the path: the early exits return before it is assigned.
        /// </summary>
        public ProcessClaimStatusResponse ProcessFormattedClaimStatus(ProcessClaimStatusRequest request)
        {
            var response = new ProcessClaimStatusResponse { Success = false, Message = "Unprocessed", SuperbillExternalId = string.Empty };

            var connectionMode = new EmedixTransactionPortalConnectionMode { Type = EmedixTransactionPortalConnectionModeTypeEnum.EmedixClaimMgmtEmail, Uid = SystemGuid.ClaimClearingHouseEmedixUid };
            var submissionMode = _emedixTransactionPortalService.GetSubmissionMode(connectionMode);
            if (submissionMode == SubmissionModeEnum.NotActive)
            {
                response.Message = "eMedix Clearinghouse Inactive";
                return response;
            }

            // The same context label is used as in ProcessClaimStatus, so both methods show up
            // under one name wherever that label is recorded.
            using (var objectContext = _appServerDbContext.GetDefaultObjectContext("EmedixClaimStatusService.ProcessClaimStatus"))
            {
                var payerDetails = request.ClaimStatusPayerCheckDetails;
                var superbill = GetSuperbill(objectContext, payerDetails.SuperbillUid);
                response.SuperbillExternalId = superbill.ExternalID;

                if (submissionMode == SubmissionModeEnum.ProductionTestFileDataLoop)
                {
                    var testFTPHTTPS = new PlugInSettingsFactory(objectContext).FindFirst("ClaimClearingHouseUid = {0} AND Name = {1}", SystemGuid.ClaimClearingHouseEmedixUid, "TestFTPHTTPS");
                    if (string.IsNullOrEmpty(testFTPHTTPS.Value) || !testFTPHTTPS.Value.ToLower().Contains("demotransportal"))
                    {
                        payerDetails.PayerIdentifier = "DEMO";
                    }
                }

                var document276 = BuildEdi276Transaction(superbill, payerDetails);
                var claimContents = Encoding.ASCII.GetBytes(document276.ToEdiString());

                ArchiveDocumentIntoDownloadedFiles("276", claimContents);

                var emedixRequest = new EmedixGetCsiReportRequest
                {
                    PayerCode = payerDetails.PayerIdentifier,
                    Attachment = claimContents
                };

                // The CSI report request carries the same payer code and 276 bytes as the plain
                // status request; only the portal operation differs.
                var callResult = _emedixTransactionPortalService.GetCsiReportANSIAsync(connectionMode, emedixRequest);
                callResult.Wait();
                var emedixResponse = callResult.Result;

                if (!emedixResponse.Success)
                {
                    response.Message = "Failure in call to eMedix: " + emedixResponse.Message;
                    return response;
                }

                // Same substitution as in ProcessClaimStatus: the fixed BHT reference in a
                // test-loop DEMO reply becomes this superbill's external ID.
                if (submissionMode == SubmissionModeEnum.ProductionTestFileDataLoop && payerDetails.PayerIdentifier == "DEMO" && emedixResponse.RetVal != null)
                {
                    emedixResponse.RetVal = Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(emedixResponse.RetVal).Replace("BHT*0010*08*724700347", "BHT*0010*08*" + superbill.ExternalID));
                }

                AddSuperbillNoteAndUpdateFilingDate(superbill.Context, superbill.SuperbillUid, payerDetails.PayerName);
                ArchiveDocumentIntoDownloadedFiles("277", emedixResponse.RetVal);

                var emedix277Content = Encoding.ASCII.GetString(emedixResponse.RetVal);

                // The parsed status result is built first. FormattedHTML is then set on it,
                // whether or not parsing succeeded.
                var ProcessClaimStatusResponse = ProcessClaimStatusSendResponseContent(response, emedix277Content);
                // The portal's own formatted reply is used when it is not empty. Otherwise a
                // fallback page shows the first RALMEFEN error and the raw 277 text.
                ProcessClaimStatusResponse.FormattedHTML = emedixResponse.FormattedResponse != null && emedixResponse.FormattedResponse.Length > 0
                    ? Encoding.Default.GetString(emedixResponse.FormattedResponse)
                    : "Formatted content not available<br/><br/>" + Extract277Error(objectContext, Encoding.Default.GetString(emedixResponse.RetVal)) + "<br/><br/>" + (emedixResponse.RetVal != null ? Encoding.Default.GetString(emedixResponse.RetVal) : "");

                return ProcessClaimStatusResponse;
            }
        }

        /// <summary>
        /// Maps RALMEFEN01 category codes to readable text. A new dictionary is built on each call.
        /// </summary>
        private Dictionary<string, string> GetRALMEFEN01ErrorDefinitions()
        {
            // Keys are matched exactly with the default string comparer, so a lowercase "a1" from
            // the 277 finds no entry.
            return new Dictionary<string, string>
            {
                { "A0","Acknowledgement/Forwarded-The claim/encounter has been forwarded to another entity." },
                { "A1","Acknowledgement/Receipt-The claim/encounter has been received. This does not mean that the claim has been accepted for adjudication." },
                { "A2","Acknowledgement/Acceptance into adjudication system-The claim/encounter has been accepted into the adjudication system." },
                { "A3","Acknowledgement/Returned as unprocessable claim-The claim/encounter has been rejected and has not been entered into the adjudication system." },
                { "A4","Acknowledgement/Not Found-The claim/encounter can not be found in the adjudication system." },
                { "A5","Acknowledgement/Split Claim-The claim/encounter has been split upon acceptance into the adjudication system." },
                { "A6","Acknowledgement/Rejected for Missing Information - The claim/encounter is missing the information specified in the Status details and has been rejected." },
                { "A7","Acknowledgement/Rejected for Invalid Information - The claim/encounter has invalid information as specified in the Status details and has been rejected." },
                { "A8","Acknowledgement / Rejected for relational field in error." },
                { "P0","Pending: Adjudication/Details-This is a generic message about a pended claim. A pended claim is one for which no remittance advice has been issued, or only part of the claim has been paid." },
                { "P1","Pending/In Process-The claim or encounter is in the adjudication system." },
                { "P2","Pending/Payer Review-The claim/encounter is suspended and is pending review (e.g. medical review, repricing, Third Party Administrator processing)." },
                { "P3","Pending/Provider Requested Information - The claim or encounter is waiting for information that has already been requested from the provider. (Note: A Claim Status Code identifying the type of information requested, must be reported)" },
                { "P4","Pending/Patient Requested Information - The claim or encounter is waiting for information that has already been requested from the patient. (Note: A status code identifying the type of information requested must be sent)" },
                { "P5","Pending/Payer Administrative/System hold" },
                { "F0","Finalized-The claim/encounter has completed the adjudication cycle and no more action will be taken." },
                { "F1","Finalized/Payment-The claim/line has been paid." },
                { "F2","Finalized/Denial-The claim/line has been denied." },
                { "F3","Finalized/Revised - Adjudication information has been changed" },
                { "F3F","Finalized/Forwarded-The claim/encounter processing has been completed. Any applicable payment has been made and the claim/encounter has been forwarded to a subsequent entity as identified on the original claim or in this payer's records." },
                { "F3N","Finalized/Not Forwarded-The claim/encounter processing has been completed. Any applicable payment has been made. The claim/encounter has NOT been forwarded to any subsequent entity identified on the original claim." },
                { "F4","Finalized/Adjudication Complete - No payment forthcoming-The claim/encounter has been adjudicated and no further payment is forthcoming." },
                { "R0","Requests for additional Information/General Requests-Requests that don't fall into other R-type categories." },
                { "R1","Requests for additional Information/Entity Requests-Requests for information about specific entities (subscribers, patients, various providers)." },
                { "R3","Requests for additional Information/Claim/Line-Requests for information that could normally be submitted on a claim." },
                { "R4","Requests for additional Information/Documentation-Requests for additional supporting documentation. Examples: certification, x-ray, notes." },
                { "R5","Request for additional information/more specific detail-Additional information as a follow up to a previous request is needed. The original information was received but is inadequate. More specific/detailed information is requested." },
                { "R6","Requests for additional information - Regulatory requirements" },
                { "R7","Requests for additional information - Confirm care is consistent with Health Plan policy coverage" },
                { "R8","Requests for additional information - Confirm care is consistent with health plan coverage exceptions" },
                { "R9","Requests for additional information - Determination of medical necessity" },
                { "R10","Requests for additional information - Support a filed grievance or appeal" },
                { "R11","Requests for additional information - Pre-payment review of claims" },
                { "R12","Requests for additional information - Clarification or justification of use for specified procedure code" },
                { "R13","Requests for additional information - Original documents submitted are not readable. Used only for subsequent request(s)." },
                { "R14","Requests for additional information - Original documents received are not what was requested. Used only for subsequent request(s)." },
                { "R15","Requests for additional information - Workers Compensation coverage determination." },
                { "R16","Requests for additional information - Eligibility determination." },
                { "E0","Response not possible - error on submitted request data" },
                { "E1","Response not possible - System Status" },
                { "E2","Information Holder is not responding; resubmit at a later time." },
                { "E3","Correction required - relational fields in error." },
                { "E4","Trading partner agreement specific requirement not met: Data correction required. (Note: A status code identifying the type of information requested must be sent)" },
                { "D0","Data Search Unsuccessful - The payer is unable to return status on the requested claim(s) based on the submitted search criteria." },
            };
        }

        /// <summary>
        /// Finds the description of a "status"-type ERA code in the ListERACode table. It returns
        /// null when no matching row exists.
        /// </summary>
        private string GetCodeStatus(ObjectContext oc, string code)
        {
            var strCode = new ListERACodeFactory(oc).FindFirst("Type = {0} AND Code = {1}", "status", code);
            return strCode?.Description;
        }

        /// <summary>
        /// Returns readable text for the first RALMEFEN segment in a 277 string, or null. The
        /// delimiters come from fixed positions in the leading ISA header: the element separator is
        /// the character at index 3, right after "ISA". Any exception, such as text shorter than
        /// 106 characters, gives null through the catch.
        /// </summary>
        private string Extract277Error(ObjectContext oc, string isa)
        {
            try
            {
                //Segment delimiter is always at 105 position
                char segDelim = isa.Substring(105, 1)[0];
                char deDelim = isa.Substring(3, 1)[0];
                // Splitting on the segment delimiter gives segments that still begin with their
                // ID, so a prefix match on "RALMEFEN*" finds the wanted segment. Only '*' is
                // matched here, even though the element delimiter is read from the header.
                var segments = isa.Split(segDelim);
                foreach (var segment in segments)
                {
                    if (segment.StartsWith("RALMEFEN*"))
                    {
                        var des = segment.Split(deDelim);
                        // Missing elements become empty strings, so a short segment like
                        // "RALMEFEN*A1" still yields category "A1", an empty status code and an
                        // empty RALMEFEN12.
                        var des1 = des.Length > 1 ? des[1] : "";
                        var des12 = des.Length > 12 ? des[12] : "";
                        // RALMEFEN01 is a composite such as "A1:20". Splitting on ':' or '+' separates
                        // the category code from the status code. With no separator, the whole
                        // element is the category.
                        var split = des1.Split(":+".ToCharArray());
                        // Example: des1 "A7:21" splits into ["A7","21"], giving category "A7" and
                        // code "21". With des1 "A7" the code is empty, and the lookup below then
                        // runs with an empty code.
                        var ralmefen01 = split.Length > 0 ? split[0] : des1;
                        var code = split.Length > 1 ? split[1] : "";

                        var errorDef = GetRALMEFEN01ErrorDefinitions();
                        // Only the first RALMEFEN segment is read. An unknown category gives null here
                        // and does not go on to later RALMEFEN segments.
                        if (!errorDef.ContainsKey(ralmefen01))
                            return null;
                        // The status description is looked up in the database under the element's
                        // second part. A missing row gives null, and the ": " part is then left
                        // out of the result.
                        var c = GetCodeStatus(oc, code);
                        // Example: category "A7", status description "X" and RALMEFEN12 "Y" give "<A7
                        // text>: X - Y". Empty parts and their separators are left out.
                        return errorDef[ralmefen01] +
                            (!string.IsNullOrEmpty(c) ? ": " + c : "") +
                            (!string.IsNullOrEmpty(des12) ? " - " + des12 : "");
                    }
                }
                return null;
            }
            catch { return null; }
        }

        /// <summary>
        /// Parses raw 277 text, passes the parsed result to the request-responses service, and sets
        /// the outcome on the given response object, which is also returned. Success becomes true
        /// only when parsing gives a document and ConsumeResponseForClaimStatus returns true. The
        /// processing methods call this as their last step.
        /// </summary>
        public ProcessClaimStatusResponse ProcessClaimStatusSendResponseContent(ProcessClaimStatusResponse response, string sendResponseContent)
        {
            try
            {
                // A null result means the content could not be built into a 277 document.
                // Exceptions thrown by the parser are caught below and reported with their
                // message.
                var emedix277Response = BuildEmedixReqponse(sendResponseContent);
                if (emedix277Response == null)
                {
                    response.Message = "Cannot parse content into 277 format";
                    return response;
                }

                var errMsg = string.Empty;
                // The consuming service decides whether the 277 is accepted. When it refuses, its
                // error text replaces the response message as given.
                if (!_emedixRequestResponsesService.ConsumeResponseForClaimStatus(emedix277Response, out errMsg))
                {
                    response.Message = errMsg;
                    return response;
                }

                response.Success = true;
                // The response details' messages are trimmed and joined with ", ". For example, "
                // Paid " and "Pending" become "Paid, Pending". A null DetailMsg adds an empty
                // entry. An empty detail list makes Aggregate throw, and that lands in the catch
                // below.
                response.Message = emedix277Response.ResponseDetails.ToList().Select(t => t.DetailMsg?.Trim()).Aggregate((a, b) => a + ", " + b);

                return response;
            }
            catch (Exception ex)
            {
                response.Message = "Cannot parse content into 277 format - " + ex.Message;
                return response;
            }
        }

        /// <summary>
        /// Builds a 277 document from raw content. The settings service's
        /// GetCategoryAndResponseCodeDetails is passed as a method group, so the parser resolves
        /// category and response code details through it.
        /// </summary>
        public IEmedixResponse BuildEmedixReqponse(string content)
        {
            return Edi277Document.BuildDocumentFromContent(content, _emedixTransactionPortalSettingsService.GetCategoryAndResponseCodeDetails);
        }

        /// <summary>
        /// Loads one superbill by uid in the caller's context. The processing methods read its
        /// fields, including ExternalID, straight from the result.
        /// </summary>
        private Superbill GetSuperbill(ObjectContext objectContext, Guid superbillUid)
        {
            var superbillFactory = new SuperbillFactory(objectContext);
            return superbillFactory.FindObject(superbillUid);
        }

        /// <summary>
        /// Reports whether at least one carrier is active and has a ClaimStatusPayerUid other than
        /// Guid.Empty. With no such carrier, or a null result from Find, it returns false.
        /// </summary>
        public bool IsClaimStatusPayerDefinedOnAnyActiveInsurancePayer()
        {
            using (var objectContext = _appServerDbContext.GetDefaultObjectContext("EmedixClaimStatusService.IsClaimStatusPayerDefinedOnAnyActiveInsurancePayer"))
            {
                var insurancePayerFactory = new InsuranceCarrierFactory(objectContext);
                var insurancePayers = insurancePayerFactory.Find("Inactive = {0} AND ClaimStatusPayerUid != {1}", false, Guid.Empty);
                if (insurancePayers != null && insurancePayers.Any())
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Builds status-check details for each distinct superbill uid in the list, in input order.
        /// A repeated uid is skipped once its details are in the list, and a uid with no superbill
        /// is left out. The output can therefore be shorter than the input.
        /// </summary>
        public IEnumerable<ClaimStatusCheckDetails> GetClaimStatusCheckDetailsForSuperbillList(IEnumerable<Guid> superbillUidList)
        {
            var superbillCheckDetailsList = new List<ClaimStatusCheckDetails>();

            using (var objectContext = _appServerDbContext.GetDefaultObjectContext("EmedixClaimStatusService.GetGetClaimStatusCheckDetailsForSuperbillList"))
            {
                var superbillFactory = new SuperbillFactory(objectContext);
                foreach (var superbillUid in superbillUidList)
                {
                    // Duplicates are found by scanning the results built so far, not by a set. A
                    // uid whose superbill was missing is never added, so if it repeats it is
                    // looked up again.
                    if (superbillCheckDetailsList.Where(s => s.SuperbillUid == superbillUid).Any())
                        continue;
                    var superbill = superbillFactory.FindObject(superbillUid);
                    if (superbill != null)
                    {
                        var superbillCheckDetails = GetClaimStatusCheckDetails(superbill);
                        superbillCheckDetailsList.Add(superbillCheckDetails);
                    }
                }
            }
            return superbillCheckDetailsList;
        }

        /// <summary>
        /// Works out the payer name and identifier for the superbill's current carrier, defaulting
        /// to carrier 1 when CurrentCarrier is null. Each check below returns the partly filled
        /// result as soon as it fails, so the caller gets empty strings for whatever was not
        /// reached.
        /// </summary>
        public static ClaimStatusCheckDetails GetClaimStatusCheckDetails(Superbill superbill)
        {
            var result = new ClaimStatusCheckDetails
            {
                PayerName = "",
                PayerIdentifier = "",
                SuperbillUid = superbill.SuperbillUid,
                SuperbillExternalId = superbill.ExternalID,
            };

            // Returning here leaves both PayerName and PayerIdentifier empty, while the superbill
            // uid and external ID are already set.
            var accountInsurace = superbill.GetAccountInsurance(superbill.CurrentCarrier ?? 1);
            if (accountInsurace == null)
                return result;

            var insurancePayer = accountInsurace.PersonInsurancePlan.InsurancePlan.InsuranceCarrier;
            if (insurancePayer == null)
                return result;
            // From here on the payer name is kept even when a later check stops before any
            // identifier is set.
            result.PayerName = insurancePayer.Corporation.Name;

            var electronicPayer = insurancePayer.ElectronicPayer;
            if (electronicPayer == null)
                return result;
            // Only payers routed through either of the two clearinghouse uids go on. Any other
            // clearinghouse ends with a name but no identifier.
            if (electronicPayer.ClaimClearingHouseUid != SystemGuid.ClaimClearingHouseEmedixUid &&
                electronicPayer.ClaimClearingHouseUid != SystemGuid.ClaimClearingHouseEmedixFQHCUid)
                return result;

            // A carrier with no claim-status payer keeps the empty identifier.
            if (insurancePayer.ClaimStatusPayerUid == Guid.Empty)
                return result;

            // MapSource.GetMappingItem is passed as the lookup function, and the claim-status
            // payer's ExternalID is the fallback identifier. The carrier's CorporationUid is the
            // value passed as the insurance payer uid.
            SetClaimStatusCheckDetails_PayerIdentifier(
                superbill.Context,
                MapSource.GetMappingItem,
                result,
                insurancePayer.CorporationUid,
                superbill.ServiceSiteUid,
                insurancePayer.ClaimStatusPayer.ExternalID);

            return result;
        }

        /// <summary>
        /// Sets PayerIdentifier from a per-site mapping between the insurance-payer and
        /// service-site find tables. A mapping with non-empty SubstitutionText wins. Otherwise
        /// claimStatusPayerId is used, even if it is null or empty. The lookup comes in as a
        /// delegate, so callers choose the mapping source.
        /// </summary>
        public static void SetClaimStatusCheckDetails_PayerIdentifier(ObjectContext readObjectContext, Func<ObjectContext, Guid, Guid, Guid, Guid, MapItem> getMappingItem, ClaimStatusCheckDetails statusCheckDetails, Guid insurancePayerUid, Guid serviceSiteUid, string claimStatusPayerId)
        {
            var getInsurancePayerMap = getMappingItem(readObjectContext, SystemGuid.FINDTABLE_INSURANCEPAYER, SystemGuid.FINDTABLE_SERVICESITE, insurancePayerUid, serviceSiteUid);
            if (getInsurancePayerMap != null && !string.IsNullOrEmpty(getInsurancePayerMap.SubstitutionText))
            {
                statusCheckDetails.PayerIdentifier = getInsurancePayerMap.SubstitutionText;
                return;
            }

            statusCheckDetails.PayerIdentifier = claimStatusPayerId;
        }

        /// <summary>
        /// Fills a 276 document from the superbill and payer details. The claiming provider's NPI
        /// serves as both the information receiver and the provider identifier. The member ID is
        /// read from the same carrier slot, CurrentCarrier or 1, that GetClaimStatusCheckDetails
        /// uses.
        /// </summary>
        private Edi276Document BuildEdi276Transaction(Superbill superbill, ClaimStatusCheckDetails payerDetails)
        {
            var edi276 = new Edi276Document
            {
                PayerName = payerDetails.PayerName,
                PayerIdentifier = payerDetails.PayerIdentifier,
                InformationReceiverName = "Dralano Physicians",
                InformationReceiverIdentifier = superbill.ClaimingProvider.NPI,
                ProviderLastName = superbill.ClaimingProvider.Person.LastName,
                ProviderIdentifier = superbill.ClaimingProvider.NPI,
                SubscriberDob = (DateTime)superbill.Patient.Person.Birthdate,
                SubscriberFirstName = superbill.Patient.Person.FirstName,
                SubscriberLastName = superbill.Patient.Person.LastName,
                SubscriberIdentifier = superbill.GetAccountInsurance(superbill.CurrentCarrier ?? 1).PersonInsurancePlan.PlanMemberID,
                ReferenceIdentification = superbill.ExternalID,
                ClaimServiceDate = (DateTime)superbill.ServiceDateStart,
            };

            return edi276;
        }

        /// <summary>
        /// Writes a note naming the payer and updates filing dates in a sibling context. The
        /// changes are saved there at once, apart from the caller's read context. FirstFiledDate is
        /// set only while it is still NeoDate.Null, and LastFiledDate is moved forward on every
        /// call.
        /// </summary>
        private void AddSuperbillNoteAndUpdateFilingDate(ObjectContext objectContext, Guid superbillUid, string payerName)
        {
            using (var writeObjectContext = objectContext.CreateSiblingContext())
            {
                var superbillFactory = new SuperbillFactory(writeObjectContext);
                var superbill = superbillFactory.FindObject(superbillUid);
                superbill.AddSuperbillNote("Claim Status request 276 submitted to '" + payerName + "'.", null, true);

                var superbillAggregate = superbill.SuperbillAggregateSuperbill;
                if (superbillAggregate != null)
                {
                    // FirstFiledDate takes its own DateTime.Now below, so on a first filing it can
                    // differ slightly from LastFiledDate.
                    NeoDate filedDate = new NeoDate(DateTime.Now);
                    if (superbillAggregate.FirstFiledDate == NeoDate.Null)
                    {
                        superbillAggregate.FirstFiledDate = new NeoDate(DateTime.Now);
                    }
                    superbillAggregate.LastFiledDate = filedDate;
                }
                writeObjectContext.SaveChanges();
            }
        }

        /// <summary>
        /// Saves a copy of a 276 or 277 payload as a downloaded-file record in a new context. The
        /// name is the type, "_EmedixClaimStatus_" and a local timestamp down to ten-thousandths of
        /// a second.
        /// </summary>
        private void ArchiveDocumentIntoDownloadedFiles(string type, byte[] content)
        {
            var fileName = type + "_EmedixClaimStatus_" + DateTime.Now.ToString("yyyyMMddHHmmssffff");
            using (var objectContext = _appServerDbContext.GetDefaultObjectContext("EmedixRequestResponsesService.ConsumeResponse"))
            {
                var file = new downloadedFilesFactory(objectContext).CreateObject();
                file.type = type;
                file.name = fileName;
                file.Crc = content.Length; //This is not really a CRC - it is the content length, so that the downloaded file has a crc value
                file.fileImage = content;
                file.creator = "eMEDIX";
                // A new session uid is made on each call, so the 276 and 277 archived for one
                // request do not share one.
                file.fileTransferSessionUid = Guid.NewGuid();
                file.CreateDateTime = DateTime.Now;
                file.Archived = false;

                // The record is saved at once, before the caller goes on with its next step.
                objectContext.SaveChanges();
            }
        }

        static private Guid _clearinghouseUid = SystemGuid.ClaimClearingHouseEmedixUid;
    }
}
