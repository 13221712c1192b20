/*
 * Registers an AutoMapper profile that maps the ViewFindUser business object to ViewFindUserDto.
 * PersonUid becomes Id, ExternalID becomes ExternalId, Inactive is inverted into IsActive, and
 * Type has its casing normalized; the remaining members copy values with the same names.
 * ViewFindUserService receives this mapping through an injected IAutoTypeMapper.
 */
using System;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.Users;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Core.Util;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Interfaces.ViewFindUser;
using AppService.Frameworks.Validation;
using AutoMapper;

namespace cyviRix.FrameworkBO.ViewFindUser
{
    using ViewFindUser = cyviRix.Prm.BusinessObject.ViewFindUser;

    /// <summary>
    /// AutoMapper profile for mapping ViewFindUser to ViewFindUserDto.
    /// This provides automatic mapping capabilities between BusinessObject and DTO.
    /// </summary>
    public class ViewFindUserMapper : Profile
    {
        public ViewFindUserMapper()
        {
            // Every member is mapped explicitly, including those whose names already match.
            this.CreateMap<ViewFindUser, ViewFindUserDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.PersonUid))
                .ForMember(d => d.ExternalId, o => o.MapFrom(s => s.ExternalID))
                .ForMember(d => d.IsActive, o => o.MapFrom(s => !s.Inactive))
                .ForMember(d => d.Login, o => o.MapFrom(s => s.Login))
                .ForMember(d => d.FirstName, o => o.MapFrom(s => s.FirstName))
                .ForMember(d => d.LastName, o => o.MapFrom(s => s.LastName))
                .ForMember(d => d.FormattedInternalName, o => o.MapFrom(s => s.FormattedInternalName))
                .ForMember(d => d.Type, o => o.MapFrom(s => CapitalizeFirstCharacter(s.Type)))
                .ForMember(d => d.Notes, o => o.MapFrom(s => s.Notes));
        }

        /// <summary>
        /// Capitalizes the first character of the string and makes the rest lowercase.
        /// </summary>
        private string CapitalizeFirstCharacter(string text)
        {
            // Null or empty input is returned unchanged, and whitespace-only input comes back
            // empty after trimming. For example "  sTAFF " becomes "Staff" and "a" becomes "A";
            // the case conversion uses the current culture.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            text = text.Trim();
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            if (text.Length == 1)
            {
                return text.ToUpper();
            }

            return text.Substring(0, 1).ToUpper() + text.Substring(1).ToLower();
        }
    }
}
