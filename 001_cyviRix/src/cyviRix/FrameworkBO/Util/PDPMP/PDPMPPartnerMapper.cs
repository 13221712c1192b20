/*
 * Defines AutoMapper maps from the PDPMP partner, partner state, report and report error models to
 * their DTOs; a partner's Configurations fill the DTO's States, and all other members map by
 * matching name.
 */
using AppService.Core.Models.PDPMP;
using AutoMapper;
using cyviRix.FrameworkBO.Interfaces.Util.PDPMP;

namespace cyviRix.FrameworkBO.Util.PDPMP
{
    public class PDPMPPartnerMapper : Profile
    {
        public PDPMPPartnerMapper()
        {
            CreateMap<PDPMPPartner, PDPMPPartnerDto>()
                .ForMember(d => d.States, o => o.MapFrom(s => s.Configurations));
            CreateMap<PDPMPPartnerState, PDPMPPartnerStateDto>();
            CreateMap<PDPMPReport, PDPMPReportDto>();
            CreateMap<PDPMPReportError, PDPMPReportErrorDto>();
        }
    }
}
