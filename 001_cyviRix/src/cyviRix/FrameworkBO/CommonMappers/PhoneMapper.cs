/*
 * Converts Phone objects into PhoneNumberDto in two ways: through an AutoMapper profile, and
 * through a static hand-written method that sets the same four members. It also offers a check
 * that turns incomplete phones into null before mapping.
 */
using AutoMapper;
using AppService.Core.Models.Common;
using cyviRix.Prm.BusinessObject;

using AppService.Frameworks.Core.Extensions;

namespace cyviRix.FrameworkBO.CommonMappers
{
    public class PhoneMapper : Profile
    {
        public PhoneMapper()
        {
            // PhoneTypeUid feeds two members: PhoneTypeId gets it through AsNullable, and
            // PhoneTypeNameUid gets it unchanged.
            CreateMap<Phone, PhoneNumberDto>()
                .ForMember(d => d.PhoneTypeName, o => o.MapFrom(s => s.PhoneType))
                .ForMember(d => d.PhoneTypeId, o => o.MapFrom(s => s.PhoneTypeUid.AsNullable()))
                .ForMember(d => d.PhoneTypeNameUid, o => o.MapFrom(s => s.PhoneTypeUid))
            ;
        }

        /// <summary>
        /// Returns null for a null phone, or for one whose number or type is empty or whitespace;
        /// for example, number "  " gives null. Otherwise it returns the same instance.
        /// </summary>
        public static Phone CheckForEmptyPhone(Phone source)
        {
            return (source == null || string.IsNullOrWhiteSpace(source.PhoneNumber) ||
                      string.IsNullOrWhiteSpace(source.PhoneType)
                ? null
                : source);
        }

        /// <summary>
        /// Returns null only for null input, so blank numbers are mapped as they are unless
        /// CheckForEmptyPhone ran first.
        /// </summary>
        public static PhoneNumberDto MapPhoneToPhoneNumberDto(Phone source)
        {
            if (source == null)
                return null;

            var dto = new PhoneNumberDto
            {
                PhoneNumber = source.PhoneNumber,
                PhoneTypeName = source.PhoneType,
                PhoneTypeId = source.PhoneTypeUid.AsNullable(),
                PhoneTypeNameUid = source.PhoneTypeUid,
                
            };

            return dto;
        }

    }
}
