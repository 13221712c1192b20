/*
 * Builds a request to open an external CDSM user interface for one visit procedure, sends it, and
 * turns the reply into a DTO. OpenUiAsync first loads and checks the visit procedure, then fills a
 * CdsmOpenUiRequest with visit, provider, patient, CPT and first ICD-10 data, logs it, and sends
 * it through the proxy. The customer id comes from the visit's uid and the session id is a new
 * Guid on every call. Both ids are copied back into the response along with the visit procedure
 * id.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using cyviRix.FrameworkBO.Interfaces.Cdsm;
using cyviRix.FrameworkBO.Services.Cdsm;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.AucCdsm;
using AppService.Frameworks.Validation;
using Ardalis.GuardClauses;
using Neo.Core;
using System.Web;

namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions
{
    public class AucCdsmOpenUiAction: IAucCdsmOpenUiAction
    {
        private readonly ICdsmCodeRequestProxy _cdsmCodeRequestProxy;
        private readonly IAucCdsmProceduresRepository _aucCdsmProceduresRepository;
        private readonly ICdsmLogger _logger;
        
        public AucCdsmOpenUiAction(ICdsmCodeRequestProxy cdsmCodeRequestProxy, IAucCdsmProceduresRepository aucCdsmProceduresRepository, ICdsmLogger logger)
        {
            _cdsmCodeRequestProxy = cdsmCodeRequestProxy;
            _aucCdsmProceduresRepository = aucCdsmProceduresRepository;
            _logger = logger;
        }
        
        /// <summary>
        /// A null DTO or an invalid or unloadable visit procedure throws before anything is sent.
        /// The request ids are read from the built request, so the response echoes the same session
        /// id that went out.
        /// </summary>
        public async Task<CommandResult<AucCdsmOpenUiResponseDto>> OpenUiAsync(ObjectContext objectContext, AucCdsmOpenUiRequestDto aucCdsmOpenUiRequestDto)
        {
            Guard.Against.Null(aucCdsmOpenUiRequestDto, nameof(aucCdsmOpenUiRequestDto));
            
            var visitProcedure = GetVisitProcedure(objectContext, aucCdsmOpenUiRequestDto.VisitProcedureId);
            
            var openUiRequest = BuildOpenUiRequest(visitProcedure);
            
            var response = await SendOpenUiRequest(objectContext, openUiRequest);

            var requestIds = new AucCdsmActionUtil.RequestIds
            {
                CustomerUUId = openUiRequest.CustomerUuId,
                SessionUUId = openUiRequest.SessionUuId,
                VisitProcedureId = aucCdsmOpenUiRequestDto.VisitProcedureId
            };
            
            return ProcessResponse(requestIds, response);
        }

        private CdsmOpenUiRequest BuildOpenUiRequest(VisitProcedure vp)
        {
            // GetVisitProcedure has already ensured Visit is non-null. A new session Guid per call
            // means two opens of the same procedure get different sessions.
            var openUiRequest = new CdsmOpenUiRequest
            {
                CustomerUuId = vp.Visit.VisitUid.ToString(),
                SessionUuId = Guid.NewGuid().ToString()
            };

            // The rendering provider wins over the visit's provider. When both are null, the
            // provider fields stay unset.
            AddProviderDetailsToRequest(openUiRequest, vp.Visit?.RenderingProvider ?? vp.Visit?.Provider);
            
            // The returned person uid is used only in the log line below, so this must run before
            // logging.
            var personUid = AddPatientDetailsToRequest(vp, openUiRequest);
            
            AddIcd10CodeToRequest(openUiRequest, vp);
            
            LogCreateOpenUiRequest(openUiRequest, vp.VisitProcedureUid, personUid);

            return openUiRequest;
        }

        private async Task<CommandResult<CdsmOpenUiResponse>> SendOpenUiRequest(
            ObjectContext objectContext,
            CdsmOpenUiRequest openUiRequest)
        {
            var response = await _cdsmCodeRequestProxy.OpenUiAsync(objectContext, openUiRequest);
            return response;
        }   
        
        private CommandResult<AucCdsmOpenUiResponseDto> ProcessResponse(
            AucCdsmActionUtil.RequestIds requestIds,
            CommandResult<CdsmOpenUiResponse> response)
        {
            // A failed proxy call is converted to the DTO result type and returned as is, without
            // the request ids.
            if (response.ConvertIfFailure(out CommandResult<AucCdsmOpenUiResponseDto> failure))
            {
                return failure;
            }

            var responseDto = new AucCdsmOpenUiResponseDto
            {
                VisitProcedureId = requestIds.VisitProcedureId,
                CustomerUUId = requestIds.CustomerUUId,
                SessionUUId = requestIds.SessionUUId
            };

            // A reply that carries an error message still comes back as success with Error set and
            // Token and Url left empty, so callers must check Error.
            if (!string.IsNullOrWhiteSpace(response.Result.Error))
            {
                responseDto.Error = response.Result.Error;
                
                return CommandResult.Success(responseDto);
            }
            
            responseDto.Token = response.Result.Token;
            responseDto.Url = response.Result.Url;
            
            // The empty collection from ParseQueryString URL-encodes values when turned into a
            // string. For example, Url "base" with Token "a b" gives "base?token=a+b".
            var queryParams = HttpUtility.ParseQueryString(string.Empty);
            queryParams["token"] = response.Result.Token;
            responseDto.UrlWithQueryParams = $"{response.Result.Url}?{queryParams}";

            return CommandResult.Success(responseDto);
        }

        /// <summary>
        /// When provider is null, no provider fields are set and the request goes out without them.
        /// </summary>
        private void AddProviderDetailsToRequest(CdsmOpenUiRequest openUiRequest, Provider provider)
        {
            if (provider == null)
            {
                return;
            }
            
            openUiRequest.ProviderNPI = provider.NPI;
            openUiRequest.ProviderFirstname = provider.Person?.FirstName;
            openUiRequest.ProviderLastname = provider.Person?.LastName;
        }
        
        private static void AddIcd10CodeToRequest(CdsmOpenUiRequest openUiRequest, VisitProcedure vp)
        {
            // Cpt is always set. Icd10 is set only when diagnoses exist, and then from the entry
            // sorted first by DisplayOrder. A null entry or missing diagnosis leaves Icd10 null.
            openUiRequest.Cpt = vp.Code;
            if (vp.VisitProcedureDiagnosisVisitProcedure.Any())
            {
                var orderedDiagnosisList = vp.VisitProcedureDiagnosisVisitProcedure.GetSortedList("DisplayOrder");

                openUiRequest.Icd10 = orderedDiagnosisList[0]?.VisitDiagnosis?.Code10;
            }
        }

        private static Guid AddPatientDetailsToRequest(VisitProcedure vp, CdsmOpenUiRequest openUiRequest)
        {
            // this method sets values on the CdsmOpenUiRequest, but it also returns PersonUid to the calling method and it's later added to LogCreateOpenUiRequest
            var personUid = Guid.Empty;
            
            // Patient is known to be non-null from GetVisitProcedure, but Person may be missing.
            // In that case no patient fields are set and Guid.Empty is returned.
            if (vp.Visit.Patient?.Person != null)
            {
                openUiRequest.PatientFirstname = vp.Visit.Patient.Person.FirstName;
                openUiRequest.PatientLastname = vp.Visit.Patient.Person.LastName;
                openUiRequest.PatientMrn = vp.Visit.Patient.ExternalID;
                openUiRequest.PatientGender = vp.Visit.Patient.Person.Gender?.ANSICode;
                
                // The date of birth is written as yyyy-MM-dd, for example 1980-03-07. A missing
                // birthdate leaves PatientDob unset.
                if (vp.Visit.Patient.Person.Birthdate.HasValue)
                {
                    openUiRequest.PatientDob = vp.Visit.Patient.Person.Birthdate.Value.ToString("yyyy-MM-dd");
                }

                personUid = vp.Visit.Patient.PersonUid;
            }

            return personUid;
        }
        
        private VisitProcedure GetVisitProcedure(ObjectContext objectContext, string visitProcedureId)
        {
            // Null, empty or non-Guid ids throw here, before any repository call.
            if (!Guid.TryParse(visitProcedureId, out var visitProcedureUid))
            {
                throw new ArgumentException("CDSM OpenUi Unable to Send OpenUi Request VisitProcedureUid required");
            }

            var visitProcedure = _aucCdsmProceduresRepository.GetVisitProcedure(objectContext, visitProcedureUid);

            // Procedure, Visit and Patient are all required. The later request building
            // dereferences Visit and Patient without further checks. The ArgumentException is not
            // caught in OpenUiAsync and reaches its caller.
            if (visitProcedure != null 
                && visitProcedure.Procedure != null
                && visitProcedure.Visit != null 
                && visitProcedure.Visit.Patient != null)
            {
                return visitProcedure;
            }

            var message = "Unable to Open Ui, VisitProcedure not found or Missing Procedure or Visit";
            throw new ArgumentException(message);
        }
        
        private void LogCreateOpenUiRequest(CdsmOpenUiRequest request, Guid visitProcedureUid, Guid personUid)
        {
            // Patient names, MRN and birth date are not written; only the person uid appears,
            // which is Guid.Empty when the patient has no Person.
            _logger.Instance().Info("OpenUi Request"
                                    + Environment.NewLine
                                    + $"  {nameof(request.CustomerUuId)}: {request.CustomerUuId}" + Environment.NewLine
                                    + $"  {nameof(request.SessionUuId)}: {request.SessionUuId} " + Environment.NewLine
                                    + $"  {nameof(request.ProviderNPI)}: {request.ProviderNPI} " + Environment.NewLine
                                    + $"  {nameof(request.ProviderFirstname)}: {request.ProviderFirstname}" + Environment.NewLine
                                    + $"  {nameof(request.ProviderLastname)}: {request.ProviderLastname}" + Environment.NewLine
                                    + $"  PatientUid: {personUid}" + Environment.NewLine
                                    + $"  Code: {request.Cpt}" + Environment.NewLine
                                    + $"  {nameof(request.Icd10)}: {request.Icd10}" + Environment.NewLine
                                    + $"  VisitProcedureUid: {visitProcedureUid}");
        }
    }
}
