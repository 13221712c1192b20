/*
 * AutoMapper profile with name-convention maps only. One request type feeds both the creation
 * result DTO and the XML-file result DTO, and per-statement instance data maps to per-statement
 * result DTOs.
 */
using AutoMapper;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;

namespace FrameworkBO.Server.Partner.Statements.Mappers
{
	public class PartnerStatementCreationResultDtoMapper : Profile
	{
		public PartnerStatementCreationResultDtoMapper()
		{
			// create map from request and statement results to creation result
			CreateMap<Interfaces.PartnerStatementCreationRequest, PartnerStatementCreationResultDto>();

			CreateMap<PartnerStatementPerStatementInstanceData, PartnerStatementPerStatementResultDto>();

			CreateMap<Interfaces.PartnerStatementCreationRequest, PartnerStatementCreateStatementXmlFileResultDto>();
		}
	}
}
