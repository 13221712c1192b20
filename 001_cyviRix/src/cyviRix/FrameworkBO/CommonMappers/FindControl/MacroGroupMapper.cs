/*
 * AutoMapper profile for the macro group find-control DTO. Id comes from MacroGroupUid. The
 * security relations are copied item by item into RelMacroGroupSecurityList using the second map,
 * which resolves one identifier per relation.
 */
using System;
using AutoMapper;
using cyviRix.FrameworkBO.CommonMappers.FindControl;
using AppService.Core.Models.FindControl;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.FindControl
{
    public class MacroGroupMapper : Profile
    {
        public MacroGroupMapper()
        {
            CreateMap<ListMacroGroup, FcMacroGroupDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.MacroGroupUid))
                .ForMember(dest => dest.RelMacroGroupSecurityList, opt => opt.MapFrom(src => src.RelMacroGroupSecurityMacroGroup));

            CreateMap<RelMacroGroupSecurity, FcMacroGroupDto.RelMacroGroupSecurityDto>()
                .ForMember(d => d.UserOrUserGroupUid, o => o.MapFrom(s => MapUserOrUserGroupUid(s)));
        }

        /// <summary>
        /// A user group Guid takes precedence over a user Guid. If both are Guid.Empty, the result
        /// is null.
        /// </summary>
        private static string MapUserOrUserGroupUid(RelMacroGroupSecurity source)
        {
            if (source == null)
                return null;

            if (source.UserGroupUid != Guid.Empty)
                return source.UserGroupUid.ToString();

            if (source.UserUid != Guid.Empty)
                return source.UserUid.ToString();

            return null;
        }
    }
}
