/*
 * Maps integration partner list rows to find-control DTOs. The DTO Id is taken from
 * IntegrationPartnerUid, and other members map by matching name.
 */
using AppService.Core.Models.FindControl;
using AutoMapper;
using DB = cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.FindControl
{
    public class IntegrationPartnerMapper : Profile
    {
        public IntegrationPartnerMapper()
        {
            CreateMap<DB.ListIntegrationPartner, FcIntegrationPartnerDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.IntegrationPartnerUid));
        }
    }
}
