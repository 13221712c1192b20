/*
 * Turns a Provider and its linked Person into a ProviderDto, either through the AutoMapper profile
 * or through the static MapProviderToProviderDto. That method first calls CheckForEmptyPerson to
 * reject providers without a Person. Names, description and emails come from Person, while the
 * Ids, ExternalId and license come from the Provider itself.
 */
using AutoMapper;

using AppService.Core.Models.Common;
using AppService.Frameworks.Core.Extensions;

using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers
{
    public class ProviderMapper : Profile
    {
        public ProviderMapper()
        {
            // Id is taken from PersonUid, and the service site and financial center Uids pass
            // through AsNullable. SpecialityName is null when Specialty is null, and
            // IsLicensedForAMBI is always false in this map.
            CreateMap<Provider, ProviderDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.PersonUid))
                .ForMember(d => d.DefaultServiceSiteId, o => o.MapFrom(s => s.DefaultServiceSiteUid.AsNullable()))
                .ForMember(d => d.Description, o => o.MapFrom(s => s.Person.FullNameFormal))
                .ForMember(d => d.Email1, o => o.MapFrom(s => s.Person.Email1))
                .ForMember(d => d.Email2, o => o.MapFrom(s => s.Person.Email2))
                .ForMember(d => d.ExternalId, o => o.MapFrom(s => s.ExternalID))
                .ForMember(d => d.FinancialCenterId, o => o.MapFrom(s => s.FinancialCenterUid.AsNullable()))
                .ForMember(d => d.FirstName, o => o.MapFrom(s => s.Person.FirstName))
                .ForMember(d => d.FullName, o => o.MapFrom(s => s.Person.FullName))
                .ForMember(d => d.LastName, o => o.MapFrom(s => s.Person.LastName))
                .ForMember(d => d.ProviderLicense, o => o.MapFrom(s=> s.ProviderLicense))
                .ForMember(d => d.SpecialityName, o => o.MapFrom(s=> (s.Specialty == null? null : s.Specialty.Name)))
                .ForMember(d => d.IsLicensedForAMBI, o => o.MapFrom(s=> false))

                ;
        }

        /// <summary>
        /// Returns null when the provider or its Person is null, otherwise the same provider.
        /// </summary>
        public static Provider CheckForEmptyPerson(Provider source)
        {
            return (source?.Person == null ? null : source);
        }

        /// <summary>
        /// Returns null when CheckForEmptyPerson rejects the input. It sets fewer members than the
        /// profile, leaving Email1, Email2, SpecialityName and IsLicensedForAMBI at the DTO's
        /// defaults.
        /// </summary>
        public static ProviderDto MapProviderToProviderDto(Provider source)
        {
            if (CheckForEmptyPerson(source) == null)
                return null;

            var dto = new ProviderDto
            {
                Id = source.PersonUid,
                Description = source.Person.FullNameFormal,
                ExternalId = source.ExternalID,
                DefaultServiceSiteId = source.DefaultServiceSiteUid.AsNullable(),
                FinancialCenterId = source.FinancialCenterUid.AsNullable(),
                LastName = source.Person.LastName,
                FirstName = source.Person.FirstName,
                FullName = source.Person.FullName,
                ProviderLicense = source.ProviderLicense,
            };

            return dto;
        }

    }
}
