/*
 * Registers AutoMapper maps from the creation request to the ClearGage response, and from each
 * statement's data to a ClearGage statement. After name matching, ClearGageId is filled from
 * PartnerId.
 */
using AutoMapper;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models.ClearGage;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Mappers
{
    public class ClearGageStatementDtoMapper : Profile
    {
        public ClearGageStatementDtoMapper()
        {
            CreateMap<PartnerStatementCreationRequest, ClearGageStatementCreationDto>();

            CreateMap<PartnerStatementPerStatementInstanceData, ClearGageStatementDto>()
                .AfterMap((src, dest) => { dest.ClearGageId = src.PartnerId; });
        }
    }
}
