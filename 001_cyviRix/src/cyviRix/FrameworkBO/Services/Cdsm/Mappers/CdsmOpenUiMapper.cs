/*
 * An AutoMapper profile that copies the open-UI request model onto the Persivia REST client's
 * request type, matching properties by name.
 */
using AutoMapper;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using PersiviaCdsmOpenUiRequest = cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models.PersiviaCdsmOpenUiRequest;

namespace cyviRix.FrameworkBO.Services.Cdsm.Mappers
{
    public class CdsmOpenUiMapper : Profile
    {
        public CdsmOpenUiMapper()
        {
            CreateMap<CdsmOpenUiRequest, PersiviaCdsmOpenUiRequest>();
        }
    }
}
