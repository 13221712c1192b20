/*
 * Wraps an eMedix transaction portal client so callers get uniform response objects with Success
 * and Message instead of raw portal types or thrown exceptions. Each portal operation resolves
 * credentials through GetSettings (a per-instance override first, otherwise the settings service
 * keyed by connection mode), validates them with IsInvalid against the mode's type, maps the
 * caller's model into a portal request with a Build helper, calls the client from GetClient, and
 * turns the portal's status, message or error field into Success and Message. The override set by
 * SetOverrideSetings is the only mutable field and affects every later call on the same instance.
 * Exceptions thrown while building a request or calling the portal become "Exception: ..."
 * messages, while those raised by settings lookup or validation reach the caller.
 */
using cyviRix.FrameworkBO.TransactionPortal;
using static cyviRix.Framework.Util.Logging;
using cyviRix.FrameworkBO.Services.Financials.Interfaces;
using cyviRix.FrameworkBO.Services.Financials.Models;
using log4net;
using System;
using System.Threading.Tasks;

namespace FrameworkBO.Server.Financials.Clearinghouse.eMedix
{
    /// <summary>
    /// Settings are resolved again on every operation, so changes in the settings service take
    /// effect without rebuilding this object, unless an override is set.
    /// </summary>
    public class EmedixTransactionPortalService : IEmedixTransactionPortalService
    {
        /// <summary>
        /// Supplies the portal client; GetClient asks it on every operation, so no client reference
        /// is kept in this class.
        /// </summary>
        private readonly ITransactionPortalPortTypeService _transactionPortalPortTypeService;
        /// <summary>
        /// Source of claim and statement credentials, submission mode and category/response code
        /// text; GetSettings consults it whenever no override is set.
        /// </summary>
        private readonly IEmedixTransactionPortalSettingsService _emedixTransactionPortalSettingsService;

        /// <summary>
        /// When non-null, GetSettings returns this for every connection mode, skipping the
        /// Claim/Statement split entirely; it stays in force until SetOverrideSetings is called
        /// again, and passing null restores normal lookup.
        /// </summary>
        private EmedixTransactionPortalSettings _overrideSettings;

        /// <summary>
        /// Constant XML sample of a professional-claim encounters document: one encounter with
        /// fld-00 to fld-33 elements and two service-line items under fld-24.
        /// </summary>
        private const string eMedixTestDocument = @"<?xml version=""1.0"" encoding=""utf-16""?>
<encounters type=""Professional Claim"">
    <encounter>
        <fld-00 payer=""Medicare"" addr="""" city="""" state="""" zip="""" payer-id="""" destfilingindicator=""""/>
        <fld-01 medicare=""1"" medicare-adv="""" medicaid="""" champus="""" champva="""" group="""" feca="""" oth=""1"" ins-id="""" auto="""" wc="""" com="""" bcbs=""""/>
        <fld-02 last=""Sample"" first=""Pat"" middle=""""/>
        <fld-03 m=""06"" d=""06"" y=""1968"" sex-m=""1"" sex-f=""""/>
        <fld-04 last="""" first="""" middle=""""/>
        <fld-05 addr=""100 Example Ave"" city=""Springfield"" state=""TX"" zip=""12345"" phone=""""/>
        <fld-06 self="""" spouse="""" child="""" other=""""/>
        <fld-07 addr="""" city="""" state="""" zip="""" phone=""""/>
        <fld-08 single="""" married="""" other="""" full-time="""" part-time=""""/>
        <fld-09 last="""" first="""" middle="""" policy="""" dobm="""" dobd="""" doby="""" sex-m="""" sex-f=""""/>
        <fld-10 employ-yes="""" employ-no="""" auto-yes="""" auto-no="""" auto-state="""" oth-yes="""" oth-no="""" cond-code=""""/>
        <fld-11 policy="""" m="""" d="""" y="""" sex-m="""" sex-f="""" emp-name="""" plan-name="""" oth-yes="""" oth-no=""""/>
        <fld-12 signed="""" m="""" d="""" y=""""/>
        <fld-13 signed=""""/>
        <fld-14 m=""04"" d=""03"" y=""2023"" illness="""" accident="""" lmp=""""/>
        <fld-15 m="""" d="""" y="""" qual=""""/>
        <fld-16 fm="""" fd="""" fy="""" tm="""" td="""" ty=""""/>
        <fld-17 name=""Alex Doe MD"" id-qual="""" id-num="""" npi=""1234567893""/>
        <fld-18 fm="""" fd="""" fy="""" tm="""" td="""" ty=""""/>
        <fld-19>
            <addtlclminfo qualifier="""" value="""" />
        </fld-19>                
        <fld-20 out-yes="""" out-no="""" charges=""""/>
        <fld-21 dx-version=""BK"" dx1=""250.00"" dx2="""" dx3="""" dx4="""" dx5="""" dx6="""" dx7="""" dx8="""" dx9="""" dx10="""" dx11="""" dx12=""""/>
        <fld-22 resub="""" org=""""/>
        <fld-23 prior=""""/>
        <fld-24>
            <item fm=""04"" fd=""03"" fy=""2023"" tm=""04"" td=""03"" ty=""2023"" pos=""11"" cpt=""99213"" m1="""" m2="""" m3="""" m4="""" ptr=""1"" charge="""" unit=""1"" epsdt="""" emg="""" id-qual="""" id-num="""" npi="""" NatDrugUnits=""""/>
            <item fm=""04"" fd=""03"" fy=""2023"" tm=""04"" td=""03"" ty=""2023"" pos=""11"" cpt=""99214"" m1="""" m2="""" m3="""" m4="""" ptr=""1"" charge="""" unit=""1"" epsdt="""" emg="""" id-qual="""" id-num="""" npi="""" NatDrugUnits=""""/>
        </fld-24>
        <fld-25 taxid="""" ssn="""" ein=""""/>
        <fld-26 acct-num=""""/>
        <fld-27 asg-yes="""" asg-no=""""/>
        <fld-28 total=""""/>
        <fld-29 paid=""""/>
        <fld-30 due=""""/>
        <fld-31 signed="""" m="""" d="""" y="""" name=""""/>
        <fld-32 name=""Main Street"" addr="""" city="""" state="""" zip=""10001"" npi="""" id-num="""" clia="""" mammo=""""/>
        <fld-33 name="""" addr="""" city="""" state="""" zip="""" phone="""" npi="""" id-num=""""/>
    </encounter>
</encounters>";


        /// <summary>
        /// Only SendFileStatementAsync writes to this logger, and only from its exception path.
        /// </summary>
        private readonly ILog _logger = MyLogger.MyTransactionPortalLogger;

        /// <summary>
        /// Both dependencies are stored as given; nothing contacts the portal until an operation
        /// runs.
        /// </summary>
        public EmedixTransactionPortalService(ITransactionPortalPortTypeService transactionPortalPortTypeService,
            IEmedixTransactionPortalSettingsService emedixTransactionPortalSettingsService)
        {
            _transactionPortalPortTypeService = transactionPortalPortTypeService;
            _emedixTransactionPortalSettingsService = emedixTransactionPortalSettingsService;

        }

        /// <summary>
        /// Fetched per call from the injected service, so each operation uses whatever client that
        /// service currently hands out.
        /// </summary>
        private TransactionPortalPortType GetClient() => _transactionPortalPortTypeService.GetClient();

        /// <summary>
        /// Connectivity probe built on the async directory-list call: it passes when settings
        /// validate and the portal answers without an Error.
        /// </summary>
        public async Task<IsConnectedResponse> IsConnectedAsync(
        EmedixTransactionPortalConnectionMode connectionMode)
        {
            // Result_Code has no leading underscore, so BuildDirectoryListRequest's trimming
            // leaves it intact and the portal receives ResponseType "Result_Code".
            var request = new RequestDirectoryListRequest() { TransactionPortalReturnType = TransactionPortalReturnTypeEnum.Result_Code };
            var result = await RequestDirectoryListAsync(connectionMode, request);

            // Message is coalesced to an empty string because a successful directory-list response
            // sets no Message, so probe callers never receive null.
            var isConnectedResponse = new IsConnectedResponse
            {
                Success = result.Success,
                Message = result.Message??""
            };

            return isConnectedResponse;
        }

        /// <summary>
        /// Success is judged by an empty or null Message from the portal rather than a status code,
        /// so any text in Message is treated as failure.
        /// </summary>
        public async Task<ArchiveFileResponse> ArchiveFileAsync(EmedixTransactionPortalConnectionMode connectionMode, ArchiveFileRequest request)
        {
            var settings = GetSettings(connectionMode);
            // Validation depends on the connection type, so one settings object can pass for one
            // type and fail for another; on failure only Message is set and Success is left unset.
            // This check and GetSettings sit outside the try below.
            var checkConnectionModeResult = settings.IsInvalid(connectionMode.Type);

            if(checkConnectionModeResult.IsInvalid)
            {
                return new ArchiveFileResponse { Message = checkConnectionModeResult.IsInvalidMessage };
            }

            try
            {
                // BuildFileRequest is shared with RequestFileAsync through BaseFileRequest; only
                // FileId comes from the caller, the rest from settings plus the fixed SourceId
                // "HCC".
                var fileRequest = BuildFileRequest(settings, request);
                var transactionResponse = await GetClient().archiveFileAsync(fileRequest);

                if (!string.IsNullOrEmpty(transactionResponse.Message))
                {
                    return new ArchiveFileResponse() { Message = transactionResponse.Message };
                }

                return new ArchiveFileResponse() { Success = true };
            }
            catch (Exception ex)
            {
                // Any exception from building or the portal call is reduced to its message text;
                // the stack trace is not kept.
                return new ArchiveFileResponse { Message = $"Exception: {ex.Message}" };
            }
        }
        /// <summary>
        /// Same flow as ArchiveFileAsync, but keyed by the caller's ResponseId; a non-empty Message
        /// means failure.
        /// </summary>
        public async Task<EmedixArchiveResponseResponse> ArchiveResponseAsync(EmedixTransactionPortalConnectionMode connectionMode, EmedixArchiveResponseRequest request)
        {
            var settings = GetSettings(connectionMode);
            var checkConnectionModeResult = settings.IsInvalid(connectionMode.Type);

            if (checkConnectionModeResult.IsInvalid)
            {
                return new EmedixArchiveResponseResponse { Message = checkConnectionModeResult.IsInvalidMessage };
            }

            try
            {
                var archiveResponseRequest = BuildArchiveResponseRequest(settings, request);
                var transactionResponse = await GetClient().archiveResponseAsync(archiveResponseRequest);

                if (!string.IsNullOrEmpty(transactionResponse.Message))
                {
                    return new EmedixArchiveResponseResponse() { Message = transactionResponse.Message };
                }

                return new EmedixArchiveResponseResponse() { Success = true };
            }
            catch (Exception ex)
            {
                return new EmedixArchiveResponseResponse { Message = $"Exception: {ex.Message}" };
            }
        }

        /// <summary>
        /// Downloads a file by id; here the portal's RespMessage field, not Message, signals
        /// failure.
        /// </summary>
        public async Task<RequestFileResponse> RequestFileAsync(EmedixTransactionPortalConnectionMode connectionMode, RequestFileRequest request)
        {
            var settings = GetSettings(connectionMode);
            var checkConnectionModeResult = settings.IsInvalid(connectionMode.Type);

            if (checkConnectionModeResult.IsInvalid)
            {
                return new RequestFileResponse { Message = checkConnectionModeResult.IsInvalidMessage };
            }

            try
            {
                var fileRequest = BuildFileRequest(settings, request);
                var fileResponse = await GetClient().requestFileAsync(fileRequest);

                // FileContent is copied back only when RespMessage is empty, so a failed response
                // never carries partial content.
                if (!string.IsNullOrEmpty(fileResponse.RespMessage))
                {
                    return new RequestFileResponse() { Message = fileResponse.RespMessage};
                }

                return new RequestFileResponse() { Success = true, FileContent = fileResponse.FileContent };
            }
            catch (Exception ex)
            {
                return new RequestFileResponse { Message = $"Exception: {ex.Message}" };
            }
        }
        /// <summary>
        /// Uploads a claim file; success requires the exact, case-sensitive status "Submitted", and
        /// any other status, including null, returns the portal's Message as the failure text.
        /// </summary>
        public async Task<SendFileResponse> SendFileAsync(EmedixTransactionPortalConnectionMode connectionMode, SendFileRequest request)
        {
            // The explicit null matches GetSettings' default, so a Statement connection mode here
            // looks up statement settings without a request attached.
            var settings = GetSettings(connectionMode, null);
            var checkConnectionModeResult = settings.IsInvalid(connectionMode.Type);

            if (checkConnectionModeResult.IsInvalid)
            {
                return new SendFileResponse { Message = checkConnectionModeResult.IsInvalidMessage };
            }

            try
            {
                // BuildFileUpload generates a fresh file name from the Dsn on every call, so
                // retrying the same request uploads under a new name.
                var fileUpload = BuildFileUpload(settings, request);
                var transactionResponse = await GetClient().sendFileAsync(fileUpload);

                if (transactionResponse.Status != "Submitted")
                {
                    return new SendFileResponse { Message = transactionResponse.Message };
                }

                return new SendFileResponse { Success = true };
            }
            catch (Exception ex)
            {
                return new SendFileResponse { Message = $"Exception: {ex.Message}" };
            }

        }
       
        /// <summary>
        /// CSI report request built through the same eligibility builder as claim status; the
        /// portal's Report comes back as FormattedResponse and its RetVal is copied as-is.
        /// </summary>
        public async Task<EmedixGetCsiReportResponse> GetCsiReportANSIAsync(EmedixTransactionPortalConnectionMode connectionMode, EmedixGetCsiReportRequest request)
        {
            var settings = GetSettings(connectionMode);
            var checkConnectionModeResult = settings.IsInvalid(connectionMode.Type);

            if (checkConnectionModeResult.IsInvalid)
            {
                return new EmedixGetCsiReportResponse { Message = checkConnectionModeResult.IsInvalidMessage };
            }

            try
            {
                var ansiEligibilityRequest = BuildAnsiEligibilityRequest(settings, request);
                // Must run after the builder, which sets "ANSI"; this assignment replaces it so
                // the portal returns an HTML report.
                ansiEligibilityRequest.ResponseType = "HTML";
                var transactionResponse = await GetClient().getCsiReportANSIAsync(ansiEligibilityRequest);

                // Same exact "Submitted" test as the uploads; RetVal and Report are copied only on
                // that status.
                if (transactionResponse.Status != "Submitted")
                {
                    return new EmedixGetCsiReportResponse { Message = transactionResponse.Message };
                }

                return new EmedixGetCsiReportResponse
                {
                    Success = true,
                    RetVal = transactionResponse.RetVal,
                    FormattedResponse = transactionResponse.Report
                };
            }
            catch(Exception ex)
            {
                return new EmedixGetCsiReportResponse { Message = $"Exception: {ex.Message}" };
            }
        }

        /// <summary>
        /// Shares BuildAnsiEligibilityRequest with the CSI report but keeps its "ANSI" response
        /// type, and returns only RetVal on success.
        /// </summary>
        public async Task<EmedixSendClaimStatusResponse> SendClaimStatusRequestANSIAsync(EmedixTransactionPortalConnectionMode connectionMode, EmedixSendClaimStatusRequest request)
        {
            var settings = GetSettings(connectionMode);
            var checkConnectionModeResult = settings.IsInvalid(connectionMode.Type);

            if (checkConnectionModeResult.IsInvalid)
            {
                return new EmedixSendClaimStatusResponse { Message = checkConnectionModeResult.IsInvalidMessage };
            }

            try
            {
                var ansiEligibilityRequest = BuildAnsiEligibilityRequest(settings, request);
                var transactionResponse = await GetClient().sendClaimStatusRequestANSIAsync(ansiEligibilityRequest);

                if (transactionResponse.Status != "Submitted")
                {
                    return new EmedixSendClaimStatusResponse { Message = transactionResponse.Message };
                }

                return new EmedixSendClaimStatusResponse { Success = true, RetVal = transactionResponse.RetVal };
            }
            catch (Exception ex)
            {
                return new EmedixSendClaimStatusResponse { Message = $"Exception: {ex.Message}" };
            }
        }

        /// <summary>
        /// Blocking twin of RequestDirectoryListAsync with the same settings, request building and
        /// error mapping; a change to one should be mirrored in the other.
        /// </summary>
        public RequestDirectoryListResponse RequestDirectoryList(EmedixTransactionPortalConnectionMode connectionMode, RequestDirectoryListRequest request)
        {
            var settings = GetSettings(connectionMode);
            var checkConnectionModeResult = settings.IsInvalid(connectionMode.Type);

            if (checkConnectionModeResult.IsInvalid)
            {
                return new RequestDirectoryListResponse { Message = checkConnectionModeResult.IsInvalidMessage };
            }

            try
            {
                var directoryListRequest = BuildDirectoryListRequest(settings, request);
                var result = GetClient().requestDirectoryList(directoryListRequest);

                // The portal reports failure only through Error, so an empty Error counts as
                // success even if Response is null.
                if (!string.IsNullOrEmpty(result.Error))
                {
                    return new RequestDirectoryListResponse { Success = false, Message = result.Error };
                }

                return new RequestDirectoryListResponse { Success = true, DirectoryListResponses = result.Response };
            }
            catch (Exception ex)
            {
                return new RequestDirectoryListResponse { Message = $"Exception: {ex.Message}" };
            }
        }

        /// <summary>
        /// Also used by IsConnectedAsync; ConfigureAwait(false) lets the continuation resume
        /// without returning to the caller's synchronization context.
        /// </summary>
        public async Task<RequestDirectoryListResponse> RequestDirectoryListAsync(EmedixTransactionPortalConnectionMode connectionMode, RequestDirectoryListRequest request)
        {
            var settings = GetSettings(connectionMode);
            var checkConnectionModeResult = settings.IsInvalid(connectionMode.Type);

            if (checkConnectionModeResult.IsInvalid)
            {
                return new RequestDirectoryListResponse { Message = checkConnectionModeResult.IsInvalidMessage };
            }

            try
            {
                var directoryListRequest = BuildDirectoryListRequest(settings, request);
                var result = await GetClient().requestDirectoryListAsync(directoryListRequest).ConfigureAwait(false);

                if (!string.IsNullOrEmpty(result.Error))
                {
                    return new RequestDirectoryListResponse { Success = false, Message = result.Error };
                }

                return new RequestDirectoryListResponse { Success = true, DirectoryListResponses = result.Response };
            }
            catch (Exception ex)
            {
                return new RequestDirectoryListResponse { Message = $"Exception: {ex.Message}" };
            }
        }

        /// <summary>
        /// Identical to RequestDirectoryListAsync except for the request builder, which sends
        /// SourceId "SC" instead of "HCC", and the statements client call.
        /// </summary>
        public async Task<RequestDirectoryListResponse> RequestDirectoryListStatementAsync(EmedixTransactionPortalConnectionMode connectionMode, RequestDirectoryListRequest request)
        {
            var settings = GetSettings(connectionMode);
            var checkConnectionModeResult = settings.IsInvalid(connectionMode.Type);

            if (checkConnectionModeResult.IsInvalid)
            {
                return new RequestDirectoryListResponse { Message = checkConnectionModeResult.IsInvalidMessage };
            }

            try
            {
                // The caller's RequestDirectoryListRequest model is reused; only the built portal
                // request differs from the claim listing.
                var directoryListRequest = BuildDirectoryListStatementRequest(settings, request);

                var result = await GetClient().requestDirectoryListStatementsAsync(directoryListRequest).ConfigureAwait(false);

                if (!string.IsNullOrEmpty(result.Error))
                {
                    return new RequestDirectoryListResponse { Success = false, Message = result.Error };
                }

                return new RequestDirectoryListResponse { Success = true, DirectoryListResponses = result.Response };
            }
            catch (Exception ex)
            {
                return new RequestDirectoryListResponse { Message = $"Exception: {ex.Message}" };
            }
        }
        /// <summary>
        /// Fetches responses filtered by trace numbers and status; failure is signalled by a
        /// non-empty Error, and Responses is passed back as the portal gave it.
        /// </summary>
        public async Task<RequestResponseResponse> RequestResponsesAsync(EmedixTransactionPortalConnectionMode connectionMode, RequestResponseRequest request)
        {
            var settings = GetSettings(connectionMode);
            var checkConnectionModeResult = settings.IsInvalid(connectionMode.Type);

            if (checkConnectionModeResult.IsInvalid)
            {
                return new RequestResponseResponse { Message = checkConnectionModeResult.IsInvalidMessage };
            }

            try
            {
                var responseRequest = BuildResponseRequest(settings, request);
                var result = await GetClient().requestResponsesAsync(responseRequest);

                if (!string.IsNullOrEmpty(result.Error))
                {
                    return new RequestResponseResponse { Success = false, Message = result.Error };
                }

                return new RequestResponseResponse { Success = true, Responses = result.Responses };
            }
            catch (Exception ex)
            {
                return new RequestResponseResponse { Message = $"Exception: {ex.Message}" };
            }
        }

        /// <summary>
        /// Blocking twin of RequestResponsesAsync; keep the two in step when changing either.
        /// </summary>
        public RequestResponseResponse RequestResponses(EmedixTransactionPortalConnectionMode connectionMode, RequestResponseRequest request)
        {
            var settings = GetSettings(connectionMode);
            var checkConnectionModeResult = settings.IsInvalid(connectionMode.Type);

            if (checkConnectionModeResult.IsInvalid)
            {
                return new RequestResponseResponse { Message = checkConnectionModeResult.IsInvalidMessage };
            }

            try
            {
                var responseRequest = BuildResponseRequest(settings, request);
                var result = GetClient().requestResponses(responseRequest);

                if (!string.IsNullOrEmpty(result.Error))
                {
                    return new RequestResponseResponse { Success = false, Message = result.Error };
                }

                return new RequestResponseResponse { Success = true, Responses = result.Responses };
            }
            catch (Exception ex)
            {
                return new RequestResponseResponse { Message = $"Exception: {ex.Message}" };
            }
        }

        /// <summary>
        /// Claim-side directory-list request: credentials and Dsn come from settings, SourceId is
        /// fixed at "HCC", and ResponseType starts as the enum member name of the caller's return
        /// type.
        /// </summary>
        private DirectoryListRequest BuildDirectoryListRequest(EmedixTransactionPortalSettings settings, RequestDirectoryListRequest request)
        {
            var directoryListRequest = new DirectoryListRequest
            {
                User = settings.UserName,
                Pass = settings.Password,
                Dsn = settings.Dsn,
                SourceId = "HCC",
                ResponseType = request.TransactionPortalReturnType.ToString()
            };

            // TrimStart strips only leading underscores, so a member named with a leading
            // underscore loses it while Result_Code keeps its inner underscore and stays
            // "Result_Code".
            directoryListRequest.ResponseType = (directoryListRequest.ResponseType.TrimStart('_'));

            return directoryListRequest;
        }

        /// <summary>
        /// Statement counterpart of BuildDirectoryListRequest, differing only in the SourceId "SC"
        /// and the request type.
        /// </summary>
        private DirectoryListStatementRequest BuildDirectoryListStatementRequest(EmedixTransactionPortalSettings settings, RequestDirectoryListRequest request)
        {
            var directoryListRequest = new DirectoryListStatementRequest
            {
                User = settings.UserName,
                Pass = settings.Password,
                Dsn = settings.Dsn,
                SourceId = "SC",
                ResponseType = request.TransactionPortalReturnType.ToString()
            };
            // Same leading-underscore trimming as the claim builder, so both listings send
            // identical ResponseType strings for the same enum value.
            directoryListRequest.ResponseType = (directoryListRequest.ResponseType.TrimStart('_'));

            return directoryListRequest;
        }

        /// <summary>
        /// ResponseStatus is sent as the enum member name with no trimming, unlike the
        /// directory-list builders; trace numbers pass through unchanged.
        /// </summary>
        private ResponseRequest BuildResponseRequest(EmedixTransactionPortalSettings settings, RequestResponseRequest request)
        {
            return new ResponseRequest
            {
                User = settings.UserName,
                Pass = settings.Password,
                Dsn = settings.Dsn,
                OrigTraceNumber = request.OrigTraceNumber,
                EmedixTraceNumber = request.EmedixTraceNumber,
                ResponseStatus = request.ResponseStatus.ToString()
            };
        }

        /// <summary>
        /// Taking BaseFileRequest lets archive and download share one builder; only FileId varies
        /// per call.
        /// </summary>
        private FileRequest BuildFileRequest(EmedixTransactionPortalSettings settings, BaseFileRequest request)
        {
            return new FileRequest
            {
                User = settings.UserName,
                Pass = settings.Password,
                Dsn = settings.Dsn,
                SourceId = "HCC",
                FileID = request.FileId
            };
        }

        /// <summary>
        /// Only ResponseId comes from the caller; everything else is the settings credentials and
        /// Dsn.
        /// </summary>
        private ArchiveResponseRequest BuildArchiveResponseRequest(EmedixTransactionPortalSettings settings, EmedixArchiveResponseRequest request)
        {
            return new ArchiveResponseRequest
            {
                User = settings.UserName,
                Pass = settings.Password,
                Dsn = settings.Dsn,
                ResponseId = request.ResponseId
            };
        }

        /// <summary>
        /// The settings Dsn is placed in AcctId rather than a Dsn field; callers needing another
        /// ResponseType overwrite it after this returns, as GetCsiReportANSIAsync does.
        /// </summary>
        private ANSIEligibilityRequest BuildAnsiEligibilityRequest(EmedixTransactionPortalSettings settings, EmedixClaimRequest request)
        {
            return new ANSIEligibilityRequest
            {
                User = settings.UserName,
                Pass = settings.Password,
                AcctId = settings.Dsn,
                PayerCode = request.PayerCode,
                Attachment = request.Attachment,
                ResponseType = "ANSI" // This is hardcoded in all of their examples
            };
        }

        /// <summary>
        /// Differs from BuildFileUpload in the "TEXT" format and in SubmitterID, which takes the
        /// request's SubmitterId when non-null and otherwise falls back to the settings value.
        /// </summary>
        private FileUploadStatement BuildFileStatementUpload(EmedixTransactionPortalSettings settings, SendFileStatementRequest request)
        {
            var fileName = BuildFileName(settings.Dsn);

            return new FileUploadStatement
            {
                User = settings.UserName,
                Pass = settings.Password,
                Dsn = settings.Dsn,
                SourceId = request.SourceId.ToString(),
                FileType = request.FileType.ToString(),
                FileFormatType = "TEXT", // This is hardcoded in all of their examples
                FileName = fileName,
                Attachment = request.Attachment,
                SubmitterID=request.SubmitterId ?? settings.SubmitterId
            };
        }

        /// <summary>
        /// Claim upload: SourceId and FileType are sent as enum member names via ToString, the
        /// format is fixed at "ANSI", and no SubmitterID is sent.
        /// </summary>
        private FileUpload BuildFileUpload(EmedixTransactionPortalSettings settings, SendFileRequest request)
        {
            var fileName = BuildFileName(settings.Dsn);

            return new FileUpload
            {
                User = settings.UserName,
                Pass = settings.Password,
                Dsn = settings.Dsn,
                SourceId = request.SourceId.ToString(),
                FileType = request.FileType.ToString(),
                FileFormatType = "ANSI", // This is hardcoded in all of their examples
                FileName = fileName,
                Attachment = request.Attachment
            };
        }

        /// <summary>
        /// For Dsn "D1" the result is "CLM_D1_" followed by local time in yyyyMMdd_hhmmss form, an
        /// underscore and four random digits; statement uploads get the same "CLM_" prefix.
        /// </summary>
        public static string BuildFileName(string dsn)
        {
            // Each digit comes from its own Next call and they are concatenated as text, so a
            // leading zero is kept and the suffix is always four characters.
            var rnd = new Random();
            var RN = $"{rnd.Next(0, 9)}{rnd.Next(0, 9)}{rnd.Next(0, 9)}{rnd.Next(0, 9)}";
            // DateTime.Now is local time, so the timestamp follows the server's time zone.
            var tDate = DateTime.Now.ToString("yyyyMMdd_hhmmss");

            return $"CLM_{dsn}_{tDate}_{RN}";
        }

        /// <summary>
        /// Pass-through to the settings service; unlike GetSettings it ignores the override.
        /// </summary>
        public SubmissionModeEnum GetSubmissionMode(EmedixTransactionPortalConnectionMode connectionMode) => _emedixTransactionPortalSettingsService.GetSubmissionMode(connectionMode);

        /// <summary>
        /// Affects every later operation on this instance; pass null to return to lookup through
        /// the settings service.
        /// </summary>
        public void SetOverrideSetings(EmedixTransactionPortalSettings overrideValue)
        {
            _overrideSettings = overrideValue;
        }
        /// <summary>
        /// Resolution order: override first, then Claim to claim settings, Statement to statement
        /// settings, and any other type falls back to claim settings.
        /// </summary>
        public EmedixTransactionPortalSettings GetSettings(EmedixTransactionPortalConnectionMode connectionMode, SendFileStatementRequest request = null)
        {
            // The override wins even over the request argument, which is then ignored.
            if (_overrideSettings != null)
            {
                return _overrideSettings;
            }

            if(connectionMode.Type == EmedixTransactionPortalConnectionModeTypeEnum.Claim)
            {
                return _emedixTransactionPortalSettingsService.GetClaimSettings(connectionMode.Uid);
            }

            if (connectionMode.Type == EmedixTransactionPortalConnectionModeTypeEnum.Statement)
            {
                // The request is forwarded only on this branch; every caller except
                // SendFileStatementAsync leaves it null.
                return _emedixTransactionPortalSettingsService.GetStatementSettings(connectionMode.Uid, request);
            }
             
            // Any connection type other than Claim or Statement is served claim settings.
            return _emedixTransactionPortalSettingsService.GetClaimSettings(connectionMode.Uid);

        }

        /// <summary>
        /// Success here requires the status exactly "SUCCESS" in upper case, unlike the uploads,
        /// which check "Submitted"; on success both Message and Compliance are copied.
        /// </summary>
        public async Task<SendComplianceResponse> SendComplianceAsync(EmedixTransactionPortalConnectionMode connectionMode, RequestComplianceRequest request)
        {
            var settings = GetSettings(connectionMode);
            var checkConnectionModeResult = settings.IsInvalid(connectionMode.Type);

            if (checkConnectionModeResult.IsInvalid)
            {
                return new SendComplianceResponse { Message = checkConnectionModeResult.IsInvalidMessage };
            }

            try
            {
                var client = GetClient();

                var sendComplianceRequest = BuildComplianceRequest(settings, request);

                var sendComplianceResponse = await client.sendComplianceAsync(sendComplianceRequest);

                // A null status also fails this test, returning whatever Message the portal sent.
                if (sendComplianceResponse.Status != "SUCCESS")
                {
                    return new SendComplianceResponse { Message = sendComplianceResponse.Message, Success = false };
                }

                return new SendComplianceResponse
                {
                    Success = true,
                    Message = sendComplianceResponse.Message,
                    Compliance = sendComplianceResponse.Compliance
                };
            }
            catch (Exception ex)
            {
                return new SendComplianceResponse { Success = false, Message = $"Exception: {ex.Message}" };
            }
        }

        /// <summary>
        /// Blocking twin of SendComplianceAsync with the same status rule; keep the two in step.
        /// </summary>
        public SendComplianceResponse SendCompliance(EmedixTransactionPortalConnectionMode connectionMode, RequestComplianceRequest request)
        {
            var settings = GetSettings(connectionMode);
            var checkConnectionModeResult = settings.IsInvalid(connectionMode.Type);

            if (checkConnectionModeResult.IsInvalid)
            {
                return new SendComplianceResponse { Message = checkConnectionModeResult.IsInvalidMessage };
            }

            try
            {
                var client = GetClient();

                var sendComplianceRequest = BuildComplianceRequest(settings, request);

                var sendComplianceResponse = client.sendCompliance(sendComplianceRequest);

                if (sendComplianceResponse.Status != "SUCCESS")
                {
                    return new SendComplianceResponse { Message = sendComplianceResponse.Message, Success = false };
                }

                return new SendComplianceResponse
                {
                    Success = true,
                    Message = sendComplianceResponse.Message,
                    Compliance = sendComplianceResponse.Compliance
                };
            }
            catch (Exception ex)
            {
                return new SendComplianceResponse { Success = false, Message = $"Exception: {ex.Message}" };
            }
        }

        /// <summary>
        /// Unlike the other operations, returns the portal's own ComplianceResponseEMEDIX
        /// unchanged; failures produced here set Status "ERROR" so callers can test Status the same
        /// way for both.
        /// </summary>
        public ComplianceResponseEMEDIX SendEmedixCompliance(EmedixTransactionPortalConnectionMode connectionMode, RequestComplianceRequest request)
        {
            var settings = GetSettings(connectionMode);
            var checkConnectionModeResult = settings.IsInvalid(connectionMode.Type);

            // Validation failure is reported through Status and Message, since this response type
            // has no Success flag set here.
            if (checkConnectionModeResult.IsInvalid)
            {
                return new ComplianceResponseEMEDIX
                {
                    Message = checkConnectionModeResult.IsInvalidMessage,
                    Status="ERROR"
                };
            }

            try
            {
                var client = GetClient();

                // Uses the wrapper request form whose fields live under req, the shape
                // sendEMEDIXCompliance takes, rather than the flat request from
                // BuildComplianceRequest.
                var sendComplianceRequest = BuildEmedixComplianceRequest(settings, request);

                var sendComplianceResponse = client.sendEMEDIXCompliance(sendComplianceRequest);

                // The @return member of the wrapper response is handed back with no status check,
                // so interpreting it is left to the caller.
                return sendComplianceResponse.@return;
            }
            catch (Exception ex)
            {
                return new ComplianceResponseEMEDIX
                {
                    Status = "ERROR",
                    Message = $"Exception: {ex.Message}"
                };
            }
        }



        /// <summary>
        /// Pass-through to the settings service; the amounts and external ids are strings forwarded
        /// unchanged.
        /// </summary>
        public string GetCategoryAndResponseCodeDetails(string totalClaimChargeAmount, string  claimPaymentAmount
            ,string categoryCodeExternalId,string responseCodeExternalId)
        {
            return _emedixTransactionPortalSettingsService.GetCategoryAndResponseCodeDetails(totalClaimChargeAmount,claimPaymentAmount,categoryCodeExternalId,responseCodeExternalId);
        }

        /// <summary>
        /// Flat compliance request used by SendCompliance and SendComplianceAsync; Format and
        /// ClaimData are copied unchanged.
        /// </summary>
        private ComplianceRequest BuildComplianceRequest(EmedixTransactionPortalSettings settings, RequestComplianceRequest request)
        {
            return new ComplianceRequest
            {
                User = settings.UserName,
                Pass = settings.Password,
                Dsn = settings.Dsn,
                Format = request.Format,
                ClaimData = request.ClaimData
            };
        }


        /// <summary>
        /// Same fields as BuildComplianceRequest, placed inside a newly created req object that
        /// must exist before its fields are assigned.
        /// </summary>
        private sendEMEDIXComplianceRequest BuildEmedixComplianceRequest(EmedixTransactionPortalSettings settings, RequestComplianceRequest request)
        {

            var sendEmedixComplianceRequest = new sendEMEDIXComplianceRequest();
            sendEmedixComplianceRequest.req = new ComplianceRequest();

            sendEmedixComplianceRequest.req.User = settings.UserName;
            sendEmedixComplianceRequest.req.Pass = settings.Password;
            sendEmedixComplianceRequest.req.Dsn = settings.Dsn;
            sendEmedixComplianceRequest.req.Format = request.Format;
            sendEmedixComplianceRequest.req.ClaimData = request.ClaimData;

            return sendEmedixComplianceRequest;
        }


        //Statement stuff

        public async Task<SendFileStatementResponse> SendFileStatementAsync(EmedixTransactionPortalConnectionMode connectionMode, SendFileStatementRequest request)
        {
           
            // The only operation that passes its request to GetSettings, so Statement connection
            // modes resolve settings with it.
            var settings = GetSettings(connectionMode,request);

            // Unlike the other operations, a null settings result is caught here before IsInvalid
            // is called on it.
            if (settings == null)
            {
                // Each early exit also writes a progress line to the console alongside the
                // returned message.
                Console.WriteLine("Ending EmedixTransactionPortalService.SendFileStatementAsync - SETTINGS NOT DEFINED");
                return new SendFileStatementResponse { Message="Settings not defined." };
            }

            // Validation runs only after the null check, since it is a call on the settings
            // object.
            var checkConnectionModeResult = settings.IsInvalid(connectionMode.Type);

            if (checkConnectionModeResult.IsInvalid)
            {
                Console.WriteLine("Ending EmedixTransactionPortalService.SendFileStatementAsync - INVALID CONNECTION MODE");
                return new SendFileStatementResponse { Message = checkConnectionModeResult.IsInvalidMessage };
            }

            try
            {
                // The file name is generated from the Dsn, and SubmitterID prefers the request's
                // value over the settings one.
                var fileUpload = BuildFileStatementUpload(settings, request);
                var transactionResponse = await GetClient().sendFileStatementAsync(fileUpload);

                // Same exact, case-sensitive "Submitted" test as SendFileAsync; any other status
                // returns the portal's Message.
                if (transactionResponse.Status != "Submitted")
                {
                    Console.WriteLine("Ending EmedixTransactionPortalService.SendFileStatementAsync - STATUS != SUBMITTED");
                    return new SendFileStatementResponse { Message = transactionResponse.Message };
                }

                return new SendFileStatementResponse { Success = true };
            }
            catch (Exception ex)
            {
                Console.WriteLine("EmedixTransactionPortalService.SendFileStatementAsync - IN EXCEPTION BLOCK");
                Console.WriteLine(ex.ToString());

                // The one use of _logger in this class; the full exception also goes to the
                // console, while the caller receives only ex.Message.
                _logger.Error("Ending EmedixTransactionPortalService.SendFileStatementAsync - EXCEPTION", ex);
                return new SendFileStatementResponse { Message = $"Exception: {ex.Message}" };
            }
        }
    }
}
