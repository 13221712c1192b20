/*
 * AutoMapper profile that maps the open-UI request onto the CDSM open-UI request type.
 */
using AutoMapper;
using cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models;

namespace cyviRix.FrameworkBO.Services.Persivia.Mappers
{
	internal class PersiviaCareTrakOpenUiMapper : Profile
	{
		public PersiviaCareTrakOpenUiMapper()
		{
			CreateMap<PersiviaCareTrakOpenUiRequest, PersiviaCdsmOpenUiRequest>();
		}
	}
}
