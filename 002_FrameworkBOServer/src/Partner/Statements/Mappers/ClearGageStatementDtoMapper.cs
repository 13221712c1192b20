/*
 * AutoMapper profile that maps a creation request to ClearGageStatementCreationDto by matching
 * member names. It also maps each per-statement data item to ClearGageStatementDto.
 */
using AutoMapper;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models.ClearGage;

namespace FrameworkBO.Server.Partner.Statements.Mappers
{
	public class ClearGageStatementDtoMapper : Profile
	{
		public ClearGageStatementDtoMapper()
		{
			CreateMap<Interfaces.PartnerStatementCreationRequest, ClearGageStatementCreationDto>();

			CreateMap<PartnerStatementPerStatementInstanceData, ClearGageStatementDto>()
				.ForMember(x => x.ClearGageId, o =>
				{
					// The names differ, so ClearGageId must be filled explicitly from PartnerId.
					o.MapFrom(s => s.PartnerId);
				});
		}
	}
}
