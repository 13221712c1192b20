/*
 * Converts user-and-group search rows and visit access records into the same user/group DTO. For
 * visit access, a non-empty user id decides whether the user's or the group's id and name are
 * used.
 */
using System;
using AppService.Core.Models.Lists;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.Lists
{
    public class VisitAccessMapper : Profile
    {
        public VisitAccessMapper()
        {
            #region ViewFindUserAndUserGroup

            CreateMap<ViewFindUserAndUserGroup, UserGroupUserDto>()
                .ForMember(d => d.UserId, o => o.MapFrom(s => s.UId))
                .ForMember(d => d.IsUser, o => o.MapFrom(s => s.ForeignKeyIndex != 2 && s.UserGroupType != "Group"))
                ;
            #endregion

            #region VisitAccess

            CreateMap<VisitAccess, UserGroupUserDto>()
                .ForMember(d => d.UserId, o => o.MapFrom(s => s.UserUid != Guid.Empty ? s.UserUid : s.UserGroupUid))
                .ForMember(d => d.IsUser, o => o.MapFrom(s => s.UserUid != Guid.Empty))
                .ForMember(d => d.Name, o => o.MapFrom(s => GetName(s)))
                ;

       
            #endregion
        }




        private static string GetName(VisitAccess source)
        {
            // Uses the same test as UserId and IsUser so the name matches the chosen side; a
            // missing link in the chain yields null.
            if (source.UserUid != Guid.Empty)
                return source?.User?.Person?.Name;
            return source?.UserGroup?.Name;
        }

    }
}
