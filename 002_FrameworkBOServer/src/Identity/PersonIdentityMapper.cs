/*
 * Configures AutoMapper conversions from identity business objects to the DTOs used for identity
 * responses and patient registration. The constructor registers two maps: one copies a
 * person-identity relation, renaming its Uid properties to Id properties; the other builds a
 * registration record from a Person. Contact and address values for registration come from private
 * static wrappers that pass the Person to PersonIdentityMapperHelper, and AutoMapper calls them
 * only when a map runs.
 */
using AppService.Core.Models.Identity;
using AppService.Frameworks.Core.Extensions;
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using System.Linq;

namespace FrameworkBO.Server.Identity
{
    public class PersonIdentityMapper : Profile
    {
        public PersonIdentityMapper()
        {
            // Members are mapped explicitly because the source Uid names differ from the
            // destination Id names.
            CreateMap<RelPersonIdentitySubject, PersonIdentityResponseDto>()
                .ForMember(d => d.RelPersonIdentitySubjectId, o => o.MapFrom(s => s.RelPersonIdentitySubjectUid))
                .ForMember(d => d.PersonId, o => o.MapFrom(s => s.PersonUid))
                .ForMember(d => d.SubjectId, o => o.MapFrom(s => s.SubjectUid))
                .ForMember(d => d.VerificationMessage, o => o.MapFrom(s => s.VerificationMessage))
                .ForMember(d => d.VerificationUrl, o => o.MapFrom(s => s.VerificationUrl))
                .ForMember(d => d.FhirResourceUrl, o => o.Ignore())
                .ForMember(d => d.FhirUserRevokeUrl, o => o.Ignore())
            ;
            CreateMap<Person, PatientIdentityRegistrationDto>()
                .ForMember(d => d.PatientIdentifier, o => o.MapFrom(s => s.PersonUid.ToString().ToUpper()))
                .ForMember(d => d.DateOfBirth, o => o.MapFrom(s => s.Birthdate.AsNullable()))
                .ForMember(d => d.Email, o => o.MapFrom(s => MapEmailForRegistration(s)))
                .ForMember(d => d.Name, o => o.MapFrom(s => s.FullName))
                .ForMember(d => d.GivenName, o => o.MapFrom(s => s.FirstName))
                .ForMember(d => d.FamilyName, o => o.MapFrom(s => s.LastName))
                .ForMember(d => d.PhoneNumber, o => o.MapFrom(s => MapPhoneForRegistration(s)))
                .ForMember(d => d.AddressLine1, o => o.MapFrom(s => MapAddressLine1ForRegistration(s)))
                .ForMember(d => d.City, o => o.MapFrom(s => MapCityForRegistration(s)))
                .ForMember(d => d.State, o => o.MapFrom(s => MapStateForRegistration(s)))
                .ForMember(d => d.Zip, o => o.MapFrom(s => MapZipForRegistration(s)))
            ;
        }        

        /// <summary>
        /// Each wrapper passes the whole Person to the helper method of the same name and returns
        /// that helper's result unchanged.
        /// </summary>
        static string MapEmailForRegistration(Person person)
        {
            return PersonIdentityMapperHelper.MapEmailForRegistration(person);
        }
        static string MapPhoneForRegistration(Person person)
        {
            return PersonIdentityMapperHelper.MapPhoneForRegistration(person);
        }
        static string MapAddressLine1ForRegistration(Person person)
        {
            return PersonIdentityMapperHelper.MapAddressLine1ForRegistration(person);
        }
        static string MapCityForRegistration(Person person)
        {
            return PersonIdentityMapperHelper.MapCityForRegistration(person);
        }
        static string MapStateForRegistration(Person person)
        {
            return PersonIdentityMapperHelper.MapStateForRegistration(person);
        }
        static string MapZipForRegistration(Person person)
        {
            return PersonIdentityMapperHelper.MapZipForRegistration(person);
        }
    }
}
