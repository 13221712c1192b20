/*
 * Sends CDSM lab-code, open-UI and report requests through three injected REST request objects,
 * each bound to one partner request and response type. The open-UI and report calls first map the
 * product's request model to the partner's with an injected mapper. The lab-code call needs no
 * input and sends an empty request. Each method returns the request's task directly, so the caller
 * awaits it to get the CommandResult. The given object context is passed through unchanged.
 */
using System.Threading.Tasks;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.Cdsm;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Cdsm {
	/// <summary>
	/// Hands the CDSM code, open-UI and report requests to the Persivia REST requests, mapping the product's request
	/// models to the partner's.
	/// </summary>
	public class CdsmCodeRequestProxy : ICdsmCodeRequestProxy {
		private readonly IPersiviaCdsmRestRequest<PersiviaCdsmGetLabsRequest, CdsmProcedures> _getLabCodes;
		private readonly IPersiviaCdsmRestRequest<PersiviaCdsmOpenUiRequest, CdsmOpenUiResponse> _openUi;
		private readonly IPersiviaCdsmRestRequest<PersiviaCdsmGetReportsRequest, CdsmReports> _getReports;
		private readonly IAutoTypeMapper<CdsmOpenUiRequest, PersiviaCdsmOpenUiRequest> _openUiMapper;
		private readonly IAutoTypeMapper<CdsmGetReportsRequest, PersiviaCdsmGetReportsRequest> _reportsMapper;

		public CdsmCodeRequestProxy(
			IPersiviaCdsmRestRequest<PersiviaCdsmGetLabsRequest, CdsmProcedures> getLabCodes,
			IPersiviaCdsmRestRequest<PersiviaCdsmOpenUiRequest, CdsmOpenUiResponse> openUi,
			IPersiviaCdsmRestRequest<PersiviaCdsmGetReportsRequest, CdsmReports> getReports,
			IAutoTypeMapper<CdsmOpenUiRequest, PersiviaCdsmOpenUiRequest> openUiMapper,
			IAutoTypeMapper<CdsmGetReportsRequest, PersiviaCdsmGetReportsRequest> reportsMapper) {
			_getLabCodes = getLabCodes;
			_openUi = openUi;
			_getReports = getReports;
			_openUiMapper = openUiMapper;
			_reportsMapper = reportsMapper;
		}

		public Task<CommandResult<CdsmProcedures>> GetLabCodesAsync(ObjectContext objectContext) {
			// A new, empty request is built on every call.
			return _getLabCodes.ExecuteAsync(objectContext, new PersiviaCdsmGetLabsRequest());
		}

		public Task<CommandResult<CdsmOpenUiResponse>> OpenUiAsync(ObjectContext objectContext, CdsmOpenUiRequest request) {
			// Mapping runs synchronously at the call, before the request starts, and the context
			// stays owned by the caller.
			return _openUi.ExecuteAsync(objectContext, _openUiMapper.Map(request));
		}

		public Task<CommandResult<CdsmReports>> GetLabReportsAsync(ObjectContext objectContext, CdsmGetReportsRequest request) {
			return _getReports.ExecuteAsync(objectContext, _reportsMapper.Map(request));
		}
	}
}
