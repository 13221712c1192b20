/*
 * Builds and sends a CareTrak open-UI request for a visit. The visit uid is parsed and the visit
 * procedure is loaded through the repository. A PersiviaCareTrakOpenUiRequest is then filled with
 * visit, provider, patient, code and problem data, logged, mapped to the JSON request type and
 * sent through the REST request. The reply becomes a CareTrakOpenUiResponseDto carrying the ids
 * generated here plus either the remote error text or the token and URLs. Bad input throws, while
 * a failed call comes back as a failed CommandResult.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using AppService.Core.Models.Persivia;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.Cdsm;
using cyviRix.FrameworkBO.Interfaces.Persivia;
using cyviRix.FrameworkBO.Services.AucCsdm.Actions;
using cyviRix.FrameworkBO.Services.Cdsm;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.Persivia.CareTrak;
using cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models;
using cyviRix.Prm.BusinessObject;
using Ardalis.GuardClauses;
using AutoMapper;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Persivia
{
	public class PersiviaCareTrackService : IPersiviaCareTrakService
	{
		private readonly ICdsmCodeRequestProxy _cdsmCodeRequestProxy;
		private readonly IAucCdsmProceduresRepository _aucCdsmProceduresRepository;
		private readonly IPersiviaCareTrakRestRequest<PersiviaCareTrakUiJsonRequest, CdsmOpenUiResponse> _persiviaCdsmOpenUiRequest;
		private readonly IAutoTypeMapper<PersiviaCareTrakOpenUiRequest,PersiviaCareTrakUiJsonRequest> _openUiRequestPersiviaCareTrakRequestMapper;
		private readonly ICdsmLogger _logger;


		public PersiviaCareTrackService(
			ICdsmCodeRequestProxy cdsmCodeRequestProxy,
			IAucCdsmProceduresRepository aucCdsmProceduresRepository,
			IPersiviaCareTrakRestRequest<PersiviaCareTrakUiJsonRequest, CdsmOpenUiResponse> persiviaCdsmOpenUiRequest,
			IAutoTypeMapper<PersiviaCareTrakOpenUiRequest,PersiviaCareTrakUiJsonRequest> openUiRequestPersiviaCareTrakRequestMapper,
			ICdsmLogger logger)
		{
			_cdsmCodeRequestProxy = cdsmCodeRequestProxy;
			_aucCdsmProceduresRepository = aucCdsmProceduresRepository;
			_persiviaCdsmOpenUiRequest = persiviaCdsmOpenUiRequest;
			_openUiRequestPersiviaCareTrakRequestMapper = openUiRequestPersiviaCareTrakRequestMapper;
			_logger = logger;
		}

	
        /// <summary>
        /// Guard throws when the dto is null. The customer and session ids in the result come from
        /// the built request, not the response, so they are set even when the remote side reports
        /// an error.
        /// </summary>
        public async Task<CommandResult<CareTrakOpenUiResponseDto>> OpenUiAsyncCareTrak(
            ObjectContext objectContext,
            PersiviaCareTrakDto openUiRequestDto)
        {
            Guard.Against.Null(openUiRequestDto, nameof(openUiRequestDto));

            var VisitProcedure = GetVisitData(objectContext, openUiRequestDto.VisitUid);
            var openUiRequest = BuildCareTrakAuthRequestBody(VisitProcedure);

            var response = await SendCareTrakReques(objectContext, openUiRequest);

            
            var requestIds = new CareTrakOpenUiResponseDto
            {
                CustomerUUId = openUiRequest.CustomerUuId,
                SessionUUId = openUiRequest.SessionUuId,
                VisitUid = openUiRequestDto.VisitUid
            };

            return ProcessResponseCareTrak(requestIds, response);
        }

        /// <summary>
        /// Throws ArgumentException when the uid is not a GUID, or when the procedure is null or
        /// lacks Procedure, Visit or Visit.Patient. The builders below rely on Visit and
        /// Visit.Patient being non-null.
        /// </summary>
        private VisitProcedure GetVisitData(ObjectContext objectContext, string visitUId)
        {
            if (!System.Guid.TryParse(visitUId, out var visitGuid))
            {
                throw new System.ArgumentException("CareTrak OpenUi Unable to Send OpenUi Request VisitUid required");
            }

            var VisitProcedure = _aucCdsmProceduresRepository.GetVisitProcedureCareTrak(
                objectContext,
                visitGuid);

            if (VisitProcedure is not { Procedure: not null, Visit: not null, Visit.Patient: not null })
            {
                var message ="Unable to Open Ui, VisitProcedure not found or Missing Procedure or Visit";
                throw new System.ArgumentException(message);
            }

            return VisitProcedure;
        }

        private PersiviaCareTrakOpenUiRequest BuildCareTrakAuthRequestBody(VisitProcedure vp)
        {
            // CustomerUuId is the visit uid; SessionUuId is a new GUID on each call, so each open
            // gets its own session id.
            var openUiRequest = new PersiviaCareTrakOpenUiRequest
            {
                CustomerUuId = vp.Visit.VisitUid.ToString(),
                SessionUuId = System.Guid.NewGuid().ToString()
            };

            // The rendering provider is preferred, falling back to the visit provider; if both are
            // null the provider fields stay unset.
            AddProviderDetailsToRequestCareTrak(openUiRequest, vp.Visit?.RenderingProvider ?? vp.Visit?.Provider);

            var patientUid = AddPatientDetailsToRequestCareTrak(vp, openUiRequest);

            // This call and the next both assign Cpt from vp.Code, so the value is the same
            // whichever runs last.
            AddIcd10CodeToRequestCareTrak(openUiRequest, vp);
            AddProblemsToRequest(openUiRequest, vp);

            // Logs vp.VisitUid and the patient's person uid, which is Guid.Empty when the patient
            // has no Person.
            LogCreateOpenUiRequestCareTrak(openUiRequest, vp.VisitUid, patientUid);

            return openUiRequest;
        }

        private Task<CommandResult<CdsmOpenUiResponse>> SendCareTrakReques(ObjectContext objectContext,
            PersiviaCareTrakOpenUiRequest request)
        {
            // The injected mapper converts the request to the JSON wire type; the task is returned
            // without awaiting, and the caller awaits it.
            PersiviaCareTrakUiJsonRequest jsonObj = _openUiRequestPersiviaCareTrakRequestMapper.Map(request);

            return _persiviaCdsmOpenUiRequest.ExecuteAsyncCareTrak(objectContext, jsonObj);
        }

        private CommandResult<CareTrakOpenUiResponseDto> ProcessResponseCareTrak(CareTrakOpenUiResponseDto requestIds, CommandResult<CdsmOpenUiResponse> response)
        {
            // A failed command result is converted to a failure of the dto type and returned as
            // is; past this point response.Result is expected to exist.
            if (response.ConvertIfFailure(out CommandResult<CareTrakOpenUiResponseDto> errorResult))
            {
                return errorResult;
            }

            // A non-blank remote Error still yields Success, with Error set and Token and Url left
            // unset, so callers must check Error.
            if (!string.IsNullOrWhiteSpace(response.Result.Error))
            {
                requestIds.Error = response.Result.Error;
                return CommandResult.Success(requestIds);
            }

            requestIds.Token = response.Result.Token;
            requestIds.Url = response.Result.Url;

            // ParseQueryString on an empty string gives an empty collection whose ToString
            // URL-encodes values; Url "u" with token "a&b" gives "u?token=a%26b".
            var queryString = HttpUtility.ParseQueryString(string.Empty);
            queryString["token"] = response.Result.Token;
            requestIds.UrlWithQueryParams = $"{response.Result.Url}?{queryString}";

            return CommandResult.Success(requestIds);
        }
		
		/// <summary>
		/// Keeps only rows that are patient problems, current history rows and have a non-null
		/// Code10. ClinicalStatus is IsComplete as text, "True" or "False". Entries are appended to
		/// the problems list, which the request class starts as empty.
		/// </summary>
		private static void AddProblemsToRequest(PersiviaCareTrakOpenUiRequest openUiRequest, VisitProcedure vp)
		{
			openUiRequest.Cpt = vp.Code;
			
			if (vp.Visit.Patient.PatientProblemDiagnosisHistoryPatient.Any())
			{
				var problemsList = vp.Visit.Patient.PatientProblemDiagnosisHistoryPatient.ToList().Where(p => p.IsPatientProblem && p.IsCurrentHistoryRow && p.Code10 != null);
				foreach (var patientProblemDiagnoseHx in problemsList)
				{
					PersiviaCareTrakOpenUiRequestProblem problem = new PersiviaCareTrakOpenUiRequestProblem
					{
						ClinicalStatus = patientProblemDiagnoseHx.IsComplete.ToString(),
						Code = patientProblemDiagnoseHx.Code10
					};

					openUiRequest.problems.Add(problem);
				}
			}
		}
		
		/// <summary>
		/// A null provider leaves all provider fields unset; a null Person still sets the NPI but
		/// leaves the names null.
		/// </summary>
		private void AddProviderDetailsToRequestCareTrak(PersiviaCareTrakOpenUiRequest openUiRequest, Provider provider)
		{
			
			if (provider is null)
			{
				return;
			}

			openUiRequest.ProviderNPI = provider.NPI;
			openUiRequest.ProviderFirstname = provider.Person?.FirstName;
			openUiRequest.ProviderLastname = provider.Person?.LastName;
		}

		/// <summary>
		/// Returns the patient's person uid, or Guid.Empty when Person is null, in which case no
		/// patient fields are set. The birth date, when present, is written as four-digit year,
		/// month and day joined by hyphens.
		/// </summary>
		private static System.Guid AddPatientDetailsToRequestCareTrak(VisitProcedure vp, PersiviaCareTrakOpenUiRequest openUiRequest)
		{
			System.Guid patientUid = System.Guid.Empty;
			
			if (vp.Visit.Patient?.Person is not null)
			{
				openUiRequest.PatientFirstname = vp.Visit.Patient.Person.FirstName;
				openUiRequest.PatientLastname = vp.Visit.Patient.Person.LastName;
				openUiRequest.PatientMrn = vp.Visit.Patient.ExternalID;
				openUiRequest.PatientGender = vp.Visit.Patient.Person.Gender?.ANSICode;

				if (vp.Visit.Patient.Person.Birthdate != null)
				{
					openUiRequest.PatientDob = vp.Visit.Patient.Person.Birthdate.Value.ToString("yyyy-MM-dd");
				}
			
				patientUid = vp.Visit.Patient.PersonUid;
			}

			return patientUid;
		}
		
		/// <summary>
		/// Sorts diagnoses by DisplayOrder ascending and takes Code10 from the first; with no
		/// diagnoses, Icd10 stays unset.
		/// </summary>
		private static void AddIcd10CodeToRequestCareTrak(PersiviaCareTrakOpenUiRequest openUiRequest, VisitProcedure vp)
		{
			openUiRequest.Cpt = vp.Code;
			
			if (vp.VisitProcedureDiagnosisVisitProcedure.Any())
			{
				var vpd = vp.VisitProcedureDiagnosisVisitProcedure.GetSortedList("DisplayOrder", SortDirection.Ascending);
				openUiRequest.Icd10 = vpd[0]?.VisitDiagnosis?.Code10;
			}
		}

		/// <summary>
		/// Logs ids and codes only; patient names and birth date are not written.
		/// </summary>
		private void LogCreateOpenUiRequestCareTrak(PersiviaCareTrakOpenUiRequest request, System.Guid visitProcedureUid, System.Guid personUid)
		{
			_logger.Instance().Info(
				"OpenUi Request" + System.Environment.NewLine +
				"  CustomerUuId: " + request.CustomerUuId + System.Environment.NewLine +
				"  SessionUuId: " + request.SessionUuId + " " + System.Environment.NewLine +
				"  ProviderNPI: " + request.ProviderNPI + " " + System.Environment.NewLine +
				"  ProviderFirstname: " + request.ProviderFirstname + System.Environment.NewLine +
				"  ProviderLastname: " + request.ProviderLastname + System.Environment.NewLine +
				$"  PatientUid: {personUid}" + System.Environment.NewLine +
				"  Code: " + request.Cpt + System.Environment.NewLine +
				"  Icd10: " + request.Icd10 + System.Environment.NewLine +
				$"  VisitUid: {visitProcedureUid}" );
		}
	}
}
