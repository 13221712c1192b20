/*
 * AutoMapper profile that maps the open-UI request onto the CareTrak JSON request type, matching
 * members by name.
 */
using Neo;
using Microsoft.Extensions.DependencyInjection;
using AutoMapper;
using AutoMapper.Configuration;
using cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Services.Persivia.Mappers
{
	internal class PersiviaCareTrakJsonMapper : Profile
	{
		public PersiviaCareTrakJsonMapper()
		{
			CreateMap<PersiviaCareTrakOpenUiRequest, WebServices.RestClients.Persivia.CareTrak.PersiviaCareTrakUiJsonRequest>();
		}
	}
}
