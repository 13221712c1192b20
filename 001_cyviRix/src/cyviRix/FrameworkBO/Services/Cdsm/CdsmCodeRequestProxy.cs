using System.Threading.Tasks;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.Cdsm;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Cdsm
{
    /// <summary>
    /// The CDSM server's calls, made through the Persivia REST requests: each request is mapped to the vendor's
    /// payload by the Cdsm mapper profiles and sent by the matching IPersiviaCdsmRestRequest.
    /// </summary>
    public class CdsmCodeRequestProxy : ICdsmCodeRequestProxy
    {
        private readonly IPersiviaCdsmRestRequest<PersiviaCdsmGetLabsRequest, CdsmProcedures> _getLabCodesRequest;
        private readonly IPersiviaCdsmRestRequest<PersiviaCdsmOpenUiRequest, CdsmOpenUiResponse> _openUiRequest;
        private readonly IPersiviaCdsmRestRequest<PersiviaCdsmGetReportsRequest, CdsmReports> _getReportsRequest;
        private readonly IAutoTypeMapper<CdsmOpenUiRequest, PersiviaCdsmOpenUiRequest> _openUiMapper;
        private readonly IAutoTypeMapper<CdsmGetReportsRequest, PersiviaCdsmGetReportsRequest> _getReportsMapper;

        public CdsmCodeRequestProxy(IPersiviaCdsmRestRequest<PersiviaCdsmGetLabsRequest, CdsmProcedures> getLabCodesRequest,
            IPersiviaCdsmRestRequest<PersiviaCdsmOpenUiRequest, CdsmOpenUiResponse> openUiRequest,
            IPersiviaCdsmRestRequest<PersiviaCdsmGetReportsRequest, CdsmReports> getReportsRequest,
            IAutoTypeMapper<CdsmOpenUiRequest, PersiviaCdsmOpenUiRequest> openUiMapper,
            IAutoTypeMapper<CdsmGetReportsRequest, PersiviaCdsmGetReportsRequest> getReportsMapper)
        {
            _getLabCodesRequest = getLabCodesRequest;
            _openUiRequest = openUiRequest;
            _getReportsRequest = getReportsRequest;
            _openUiMapper = openUiMapper;
            _getReportsMapper = getReportsMapper;
        }

        public Task<CommandResult<CdsmProcedures>> GetLabCodesAsync(ObjectContext objectContext)
        {
            return _getLabCodesRequest.ExecuteAsync(objectContext, new PersiviaCdsmGetLabsRequest());
        }

        public Task<CommandResult<CdsmOpenUiResponse>> OpenUiAsync(ObjectContext objectContext, CdsmOpenUiRequest request)
        {
            return _openUiRequest.ExecuteAsync(objectContext, _openUiMapper.Map(request));
        }

        public Task<CommandResult<CdsmReports>> GetLabReportsAsync(ObjectContext objectContext, CdsmGetReportsRequest request)
        {
            return _getReportsRequest.ExecuteAsync(objectContext, _getReportsMapper.Map(request));
        }
    }
}
