/*
 * Registers three AutoMapper maps that each produce CalendarDto, one from each of ICalendar,
 * ListCalendar and ViewFindCalendar. The member rules are the same in all three: the calendar Uid
 * becomes Id, Name becomes Description and ExternalID becomes ExternalId. The default provider and
 * service site Uids pass through AsNullable before filling the two default Id members. Any other
 * members map by matching names.
 */
namespace cyviRix.FrameworkBO.CommonMappers.Lists
{
    using AppService.Core.Models.Lists;
    using AppService.Frameworks.Core.Extensions;
    using AutoMapper;
    using cyviRix.Prm.BusinessObject;
    using cyviRix.Prm.BusinessObject.Interfaces;

    public class CalendarMapper : Profile
    {
        public CalendarMapper()
        {
            // The three maps repeat the same rules, so a change to one must be copied to the
            // others, or the DTOs will differ depending on which source type was mapped.
            CreateMap<ICalendar, CalendarDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.CalendarUid))
                .ForMember(d => d.DefaultProviderId, o => o.MapFrom(s => s.DefaultProviderUid.AsNullable()))
                .ForMember(d => d.DefaultServiceSiteId, o => o.MapFrom(s => s.DefaultServiceSiteUid.AsNullable()))
                .ForMember(d => d.Description, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.ExternalId, o => o.MapFrom(s => s.ExternalID))
            ;

            CreateMap<ListCalendar, CalendarDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.CalendarUid))
                .ForMember(d => d.DefaultProviderId, o => o.MapFrom(s => s.DefaultProviderUid.AsNullable()))
                .ForMember(d => d.DefaultServiceSiteId, o => o.MapFrom(s => s.DefaultServiceSiteUid.AsNullable()))
                .ForMember(d => d.Description, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.ExternalId, o => o.MapFrom(s => s.ExternalID))
            ;

            CreateMap<ViewFindCalendar, CalendarDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.CalendarUid))
                .ForMember(d => d.DefaultProviderId, o => o.MapFrom(s => s.DefaultProviderUid.AsNullable()))
                .ForMember(d => d.DefaultServiceSiteId, o => o.MapFrom(s => s.DefaultServiceSiteUid.AsNullable()))
                .ForMember(d => d.Description, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.ExternalId, o => o.MapFrom(s => s.ExternalID))
            ;
        }
    }
}
