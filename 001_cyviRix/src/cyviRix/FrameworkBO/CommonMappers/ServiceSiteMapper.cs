/*
 * Registers the map from ListServiceSite to ServiceSiteDto. It renames the Uid, Name and
 * ExternalID members, passes FinancialCenterUid through AsNullable, and fills PhoneNumber with the
 * result of the GetPrimaryPhone extension on the source site.
 */
using AutoMapper;

using AppService.Core.Models.Common;
using AppService.Core.BusinessObjects.Extensions;
using cyviRix.FrameworkBO.Util.MobileUtils;

using cyviRix.Prm.BusinessObject;
using AppService.Frameworks.Core.Extensions;


namespace cyviRix.FrameworkBO.CommonMappers
{
    public class ServiceSiteMapper : Profile
    {
        public ServiceSiteMapper()
        {
            // Members not listed here are copied by AutoMapper's name matching.
            CreateMap<ListServiceSite, ServiceSiteDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.ServiceSiteUid))
                .ForMember(d => d.Description, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.ExternalId, o => o.MapFrom(s => s.ExternalID))
                .ForMember(d => d.FinancialCenterId, o => o.MapFrom(s => s.FinancialCenterUid.AsNullable()))
                .ForMember(d => d.PhoneNumber, o => o.MapFrom(s => s.GetPrimaryPhone()))
                ;
        }
    }
}
