/*
 * Registers AutoMapper maps from the creation request to both result DTOs, and from statement data
 * to its result DTO. Members are matched by name, so source members without a same-named target
 * are left out.
 */
using AutoMapper;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Mappers
{
    public class PartnerStatementCreationResultDtoMapper : Profile
    {
        public PartnerStatementCreationResultDtoMapper()
        {
            CreateMap<PartnerStatementCreationRequest, PartnerStatementCreationResultDto>();

            CreateMap<PartnerStatementPerStatementInstanceData, PartnerStatementPerStatementResultDto>();

            CreateMap<PartnerStatementCreationRequest, PartnerStatementCreateStatementXmlFileResultDto>();
        }
    }
}
