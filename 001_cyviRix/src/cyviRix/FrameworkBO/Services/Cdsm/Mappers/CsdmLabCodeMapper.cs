/*
 * AutoMapper profile that turns a lab-code result into CdsmProcedures, with each lab becoming a
 * procedure that keeps its display name and code, and the version and date copied over.
 */
using AutoMapper;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models;
using static cyviRix.FrameworkBO.Services.Cdsm.Models.CdsmProcedures;
using static cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models.PersiviaCdsmGetLabCodesResult;

namespace cyviRix.FrameworkBO.Services.Cdsm.Mappers
{
    public class CsdmLabCodeMapper : Profile
    {
        public CsdmLabCodeMapper()
        {
            // This element map lets the collection mapping below convert each lab in Labs into a
            // CdsmLabProcedure.
            CreateMap<PersiviaLab, CdsmLabProcedure>()
                .ForMember(d=>d.DisplayName, o=>o.MapFrom(s=>s.DisplayName))
                .ForMember(d=>d.Code, o=>o.MapFrom(s=>s.Code));

            // Labs fills Procedures through the element map above, while Version and Date are
            // copied by name.
            CreateMap<PersiviaCdsmGetLabCodesResult, CdsmProcedures>()
                .ForMember(d => d.Procedures, o => o.MapFrom(s => s.Labs))
                .ForMember(d => d.Version, o => o.MapFrom(s => s.Version))
                .ForMember(d => d.Date, o => o.MapFrom(s => s.Date));
        }
    }
}
