/*
 * Fronts a patient responsibility estimator for the app server: it checks licensing, gathers
 * request details, creates estimator sessions, fetches estimates as JSON, HTML or PDF, and
 * attaches a PDF estimate to a patient record. Most operations open a default object context under
 * the same context name, then fetch an identity access token through that context and pass it to
 * the API repository. Building requests and reading gathered details are left to the utility.
 * Attaching chains the pieces: it fetches JSON and PDF estimates, derives a file name from the
 * JSON, then stores the PDF through SurveyUtils and saves the context.
 */
using AppService.Core.Models.PatientResponsibilityEstimate.Service;
using AppService.Core.Models.PatientResponsibilityEstimator.Controller;
using AppService.Core.Models.PatientResponsibilityEstimator.Partner;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Identity;
using FrameworkBO.Server.Interfaces.PatientResponsibilityEstimator;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.FrameworkBO.Services.License.Models;
using cyviRix.FrameworkBO.Util.Survey;
using log4net;
using Neo.Core;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.PatientResponsibilityEstimator
{
  public class PatientResponsibilityEstimatorService : IPatientResponsibilityEstimatorService
  {
    /// <summary>
    /// Used only to open the default object context at the start of each data or API operation.
    /// </summary>
    private readonly IAppServerDbContext _appServerDbContext;
    private readonly IIdentityService _identityService;
    private readonly IPatientResponsibilityEstimatorApiRepository _patientResponsibilityEstimatorApiRepository;
    private readonly IPatientEligibilityRepository _patientEligibilityRepository;
    private readonly IPatientResponsibilityEstimatorUtility _patientResponsibilityEstimatorUtility;
    private readonly IRegistrationCustomerLicenseService _registrationCustomerLicenseService;
    private readonly IPatientResponsibilityEstimatorLogger _logger;

    /// <summary>
    /// Stores the injected collaborators as given, with no null checks, so a missing dependency
    /// fails on first use.
    /// </summary>
    public PatientResponsibilityEstimatorService(
      IAppServerDbContext appServerDbContext, 
      IIdentityService identityService, 
      IPatientResponsibilityEstimatorApiRepository patientResponsibilityEstimatorApiRepository,
      IPatientEligibilityRepository patientEligibilityRepository,
      IPatientResponsibilityEstimatorUtility patientResponsibilityEstimatorUtility, 
      IRegistrationCustomerLicenseService registrationCustomerLicenseService,
      IPatientResponsibilityEstimatorLogger logger
    )
    {
      _appServerDbContext = appServerDbContext;
      _identityService = identityService;
      _patientResponsibilityEstimatorApiRepository = patientResponsibilityEstimatorApiRepository;
      _patientEligibilityRepository = patientEligibilityRepository;
      _patientResponsibilityEstimatorUtility = patientResponsibilityEstimatorUtility;
      _registrationCustomerLicenseService = registrationCustomerLicenseService;
      _logger = logger;
    }

    /// <summary>
    /// Reads four license assets in a fixed order and returns true at the first one reported
    /// licensed, so later reads are skipped. A null response counts as not licensed, and false
    /// comes back only when all four fail.
    /// </summary>
    public bool IsLicenced()
    {
      RegistrationCustomerLicenseResponse licenseResponse = _registrationCustomerLicenseService.ReadAsset("600018");
      if (licenseResponse != null)
      {
        if (licenseResponse.IsLicenced)
        {
          return true;
        }
      }

      licenseResponse = _registrationCustomerLicenseService.ReadAsset("600019");
      if (licenseResponse != null)
      {
        if (licenseResponse.IsLicenced)
        {
          return true;
        }
      }

      licenseResponse = _registrationCustomerLicenseService.ReadAsset("600018WS");
      if (licenseResponse != null)
      {
        if (licenseResponse.IsLicenced)
        {
          return true;
        }
      }

      licenseResponse = _registrationCustomerLicenseService.ReadAsset("600019WS");
      if (licenseResponse != null)
      {
        if (licenseResponse.IsLicenced)
        {
          return true;
        }
      }

      return false;
    }

    public CommandResult<GetGatherDetailsResponse> GetGatherDetails(GetGatherDetailsRequest request)
    {
      ILog log = _logger.Instance();

      // The same message is logged at start and end so both entries for one request can be
      // matched.
      string logMsg =
        $"GetSessionRequestDetails - " +
        $"Patient: {request.PatientId}, " +
        $"Appointment: {request.AppointmentId}, " +
        $"VisitId: {request.VisitId}, " +
        $"SuperbillId: {request.SuperbillId}";

      log.Info("===== =====");
      log.Info($"Start - {logMsg}");
      
      // The context is opened inside the try, so a failure while opening it is also caught and
      // returned as a failure message.
      try
      {
        using (_appServerDbContext.GetDefaultObjectContext("PatientResponsibilityEstimatorClientEndpoint.GenerateSession"))
        {
          // The value is returned while the context is still open, and the using block disposes
          // the context after the call completes.
          return _patientResponsibilityEstimatorUtility.ProcessGetGatherDetailsRequest(request);
        }
      }
      catch (Exception ex)
      {
        log.Info($"Exception: {ex.Message}");
        // Returning the plain response object depends on it converting to CommandResult; it
        // carries only the exception text as FailureMessage.
        return new GetGatherDetailsResponse
        {
          FailureMessage = $"Exception: {ex.Message}"
        };
      }
      finally
      {
        // The finally block runs after any return or caught exception, so the end marker is logged
        // on every path.
        log.Info($"End - {logMsg}");
        log.Info("===== =====");
      }
      
    }

    public async Task<CommandResult<CreateSessionResponse>> CreateSession(CreateSessionRequest request)
    {

      ILog log = _logger.Instance();

      string logMsg =
        $"CreateSession - " +
        $"Patient: {request.PatientId}, " +
        $"ProviderId: {request.ProviderId}, " +
        $"VisitId: {request.VisitId}, " +
        $"SuperbillId: {request.SuperbillId}";

      log.Info("===== =====");
      log.Info($"Start - {logMsg}");
      
      // Created up front so every exit path returns the same object, with Success left false
      // unless the post succeeds.
      var response = new CreateSessionResponse();

      try
      {
        using (var objectContext = _appServerDbContext.GetDefaultObjectContext("PatientResponsibilityEstimatorClientEndpoint.GenerateSession"))
        {
          // The token is requested before the utility validates the request, so a failing request
          // still costs one identity call.
          CommandResult<string> identityAccessToken = await _identityService.GetDralanoIdentityAccessToken(objectContext);
          var utilityResponse = _patientResponsibilityEstimatorUtility.GetPatientResponsibilityEstimatorPostSessionRequest(request);
          // When the utility cannot build a post request, its failure message is passed through
          // unchanged and no session is posted.
          if (utilityResponse.Status != UtilityResponseStatusEnum.Success)
          {
            log.Debug($"utilityResponse.Status != UtilityResponseStatusEnum.Success: {utilityResponse.FailureMessage}");
            response.FailureMessage = utilityResponse.FailureMessage;
            return response;
          }

          string accessToken = identityAccessToken.Result;
          // Only a short prefix of the token is logged: a 12-character token logs its first 8
          // characters, while one of 10 or fewer logs "<No Token>".
          string atshort = accessToken.Length > 10 ? accessToken.Substring(0, 8) : "<No Token>";
          log.Info($"AccessToken: {atshort}");

          log.Info($"OriginUrl: {request.OriginUrl}");
          // Copies the caller's origin URL onto the built request, replacing any value the utility
          // set.
          utilityResponse.PostSessionRequest.OriginUrl = request.OriginUrl;

          CommandResult<PostSessionResponse> postSessionResponse = await _patientResponsibilityEstimatorApiRepository.PostSession(identityAccessToken.Result, utilityResponse.PostSessionRequest);
          if (postSessionResponse.IsFailure)
          {
            log.Debug($"postSessionResponse.IsFailure == true: {postSessionResponse.GetErrorDescription()}");
            // Repository errors are prefixed so callers can tell a post failure from a build
            // failure.
            response.FailureMessage = $"Error in Post Session: {postSessionResponse.GetErrorDescription()}";
            return response;
          }

          response.Success = true;
          response.PostSessionResponse = postSessionResponse.Result;
          return response;
        }
      }
      catch (Exception ex)
      {
        log.Info($"Exception: {ex.Message}");
        response.FailureMessage = $"Exception: {ex.Message}";
        return response;
      }
      finally
      {
        log.Info($"End - {logMsg}");
        log.Info("===== =====");
      }
    }

    /// <summary>
    /// Each estimate fetch opens its own context only to get a token, then returns the repository
    /// result unchanged.
    /// </summary>
    public async Task<CommandResult<GetEstimateJsonResponse>> GetEstimateJson(GetEstimateRequest request)
    {
      using (var objectContext = _appServerDbContext.GetDefaultObjectContext("PatientResponsibilityEstimatorClientEndpoint.GenerateSession"))
      {
        CommandResult<string> identityAccessToken = await _identityService.GetDralanoIdentityAccessToken(objectContext);
        GetEstimateRequest getEstimateRequest = request;

        return await _patientResponsibilityEstimatorApiRepository.GetEstimateJson(identityAccessToken.Result, getEstimateRequest);
      }
    }

    public async Task<CommandResult<GetEstimateHtmlResponse>> GetEstimateHtml(GetEstimateRequest request)
    {
      using (var objectContext = _appServerDbContext.GetDefaultObjectContext("PatientResponsibilityEstimatorClientEndpoint.GenerateSession"))
      {
        CommandResult<string> identityAccessToken = await _identityService.GetDralanoIdentityAccessToken(objectContext);
        GetEstimateRequest getEstimateRequest = request;

        return await _patientResponsibilityEstimatorApiRepository.GetEstimateHtml(identityAccessToken.Result, getEstimateRequest);
      }
    }

    public async Task<CommandResult<GetEstimatePdfResponse>> GetEstimatePdf(GetEstimateRequest request)
    {
      using (var objectContext = _appServerDbContext.GetDefaultObjectContext("PatientResponsibilityEstimatorClientEndpoint.GenerateSession"))
      {
        CommandResult<string> identityAccessToken = await _identityService.GetDralanoIdentityAccessToken(objectContext);
        GetEstimateRequest getEstimateRequest = request;

        return await _patientResponsibilityEstimatorApiRepository.GetEstimatePdf(identityAccessToken.Result, getEstimateRequest);
      }
    }

    /// <summary>
    /// Returns an unsuccessful empty response if PatientId does not parse as a Guid or the PDF
    /// fetch fails. Both fetches use only the session token and open separate contexts.
    /// </summary>
    public async Task<CommandResult<AttachEstimatePdfToPatientResponse>> GetAndAttachEstimatePdfToPatient(AttachEstimatePdfToPatientRequest request)
    {
      var response = new AttachEstimatePdfToPatientResponse();

      Guid patientUid = Guid.Empty;
      if (!Guid.TryParse(request.PatientId, out patientUid))
      {
        return response;
      }

      var getEstimateRequest = new GetEstimateRequest{ SessionToken = request.SessionToken};

      // The JSON estimate is used only to name the file, so a failed JSON fetch does not stop the
      // attachment.
      CommandResult<GetEstimateJsonResponse> estimateJsonResponse = await GetEstimateJson(getEstimateRequest);
      CommandResult<GetEstimatePdfResponse> getEstimatePdfResponse = await GetEstimatePdf(getEstimateRequest);

      if (getEstimatePdfResponse.IsFailure)
      {
        return response;
      }

      // Without usable JSON, the name uses the current time with NONE as the code, matching the
      // format GenerateEstimateFileName produces.
      string suggestedFileName = estimateJsonResponse.IsFailure || estimateJsonResponse.Result == null
        ? $"{DateTime.Now:yyyyMMdd_HHmmss}_NONE_Estimate.pdf"
        : GenerateEstimateFileName(estimateJsonResponse.Result);

      return AttachEstimatePdfToPatient(patientUid, getEstimatePdfResponse.Result.Pdf, suggestedFileName);
    }

    /// <summary>
    /// Looks the patient up in a fresh context. An unknown Guid returns Success false with nothing
    /// saved.
    /// </summary>
    public AttachEstimatePdfToPatientResponse AttachEstimatePdfToPatient(Guid patientUid, byte[] pdf, string fileName)
    {
      var response = new AttachEstimatePdfToPatientResponse();

      using (var objectContext = _appServerDbContext.GetDefaultObjectContext("PatientResponsibilityEstimatorClientEndpoint.GenerateSession"))
      {
        Patient patient = new PatientFactory(objectContext).FindObject(patientUid);
        if (patient == null) 
        {
          return response;
        }
          
        SurveyUtils surveyUtils = new SurveyUtils(objectContext);
        Guid newAttachmentUid;
        // Attaches the buffer under the given file name with a fixed description and returns the
        // new attachment's Guid through the out parameter.
        surveyUtils.AddPatientAttachmentFromBuffer(patient, fileName, "Patient Responsibility Estimate", pdf, out newAttachmentUid);

        // Saving before the using block ends persists the attachment; Success and the Guid are set
        // only after this call returns.
        objectContext.SaveChanges();

        response.Success = true;
        response.NewAttachmentUid = newAttachmentUid;
      }

      return response;

    }

    /// <summary>
    /// Uses the current local time. The overload below takes a fixed time so callers can get a
    /// reproducible name.
    /// </summary>
    public string GenerateEstimateFileName(GetEstimateJsonResponse jsonResponse)
    {
      return GenerateEstimateFileName(jsonResponse, DateTime.Now);
    }

    /// <summary>
    /// Parses the JSON dynamically and takes the Code of the first entry in
    /// Estimate.ProcedureCodes. The name has the form yyyyMMdd_HHmmss_CODE_Estimate.pdf, so first
    /// code ABC gives "&lt;timestamp&gt;_ABC_Estimate.pdf".
    /// </summary>
    public string GenerateEstimateFileName(GetEstimateJsonResponse jsonResponse, DateTime useThisDateTime)
    {
      dynamic estimateJsonResponse = JsonConvert.DeserializeObject(jsonResponse.Json);

      string procedureCode = "NONE";

      // A missing Estimate, missing ProcedureCodes or an empty list leaves the code as NONE.
      if (estimateJsonResponse.Estimate != null && (estimateJsonResponse.Estimate.ProcedureCodes != null && estimateJsonResponse.Estimate.ProcedureCodes.Count > 0))
      {         
        procedureCode = estimateJsonResponse.Estimate.ProcedureCodes[0].Code;
      }

      return $"{useThisDateTime:yyyyMMdd_HHmmss}_{procedureCode}_Estimate.pdf";
    }

    /// <summary>
    /// Passes straight through to the repository, with no object context or access token involved.
    /// </summary>
    public EmedixCredentials GetEmedixCredentials()
    {
      return _patientResponsibilityEstimatorApiRepository.GetEmedixCredentials();
    }
  }
}
