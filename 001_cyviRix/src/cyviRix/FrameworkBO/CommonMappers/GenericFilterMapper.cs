/*
 * Registers an AutoMapper map from ListFilter to GenericFilterDto, renaming FilterUid to Id and
 * Type to FilterType and leaving other members to name matching.
 */
using AppService.Core.Models.Common;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers
{
    public class GenericFilterMapper : Profile
    {
        public GenericFilterMapper()
        {
            this.CreateMap<ListFilter, GenericFilterDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.FilterUid))
                .ForMember(d => d.FilterType, o => o.MapFrom(s => s.Type));
        }
    }
}
