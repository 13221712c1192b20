/*
 * Fetches a single response code by its external id and converts it to a DTO. A factory created on
 * the caller's ObjectContext finds the record, so that context must stay open for the call. The
 * injected mapper then converts it, using the entity-to-DTO map that the profile in this file
 * registers.
 */
using AppService.Core.Models.Financials.Clearinghouse.eMedix;
using AppService.Frameworks.Core.Mappers;
using AutoMapper;
using Dapper;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Financials.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using Log = log4net;

namespace cyviRix.FrameworkBO.Financials.Clearinghouse
{
    public class ResponseCodeService : IResponseCodeService
    {
        private readonly IAutoTypeMapper<ListResponseCode, ResponseCodeDto> _responseCodeMapper;
        private readonly IAppServerDbContext _appServerDbContext;

        public ResponseCodeService(IAutoTypeMapper<ListResponseCode, ResponseCodeDto> responseCodeMapper,
            IAppServerDbContext appServerDbContext)
        {
            _responseCodeMapper = responseCodeMapper;
            _appServerDbContext = appServerDbContext;
        }

        public ResponseCodeDto GetResponseCode(ObjectContext objectContext, string responseCodeExternalId)
        {
            var listResponseCode = new ListResponseCodeFactory(objectContext)
                .FindFirst("ExternalId = {0}", responseCodeExternalId);
            return _responseCodeMapper.Map(listResponseCode);
        }
    }

    public class ResponseCodeMapper : Profile
    {
        public ResponseCodeMapper()
        {
            // This map relies entirely on AutoMapper's name-based matching, with no custom member
            // configuration.
            CreateMap<ListResponseCode, ResponseCodeDto>();
        }
    }
}
