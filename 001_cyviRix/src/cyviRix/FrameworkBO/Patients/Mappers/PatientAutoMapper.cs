/*
 * Registers AutoMapper mappings that turn a patient entity and three patient view rows into DTOs
 * for facility and patient screens. The constructor adds each map to this profile, and AutoMapper
 * applies them once the profile is loaded into its configuration. Across the maps, PersonUid
 * becomes the DTO Id and dates become MM/dd/yyyy strings.
 */
using System;
using AppService.Core.Models.Common;
using AppService.Core.Models.FacilityPortal;
using AppService.Core.Models.Patients;
using AppService.Frameworks.Core.Extensions;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Patients.Mappers
{
    public class PatientAutoMapper : Profile
    {
        public PatientAutoMapper()
        {
            // Names are flattened from the related Person, and the program list comes from the
            // RelPatientProgramPatient navigation.
            CreateMap<Patient, FacilityPatientDetailsDto>()
                .ForMember(d => d.FirstName, o => o.MapFrom(s => s.Person.FirstName))
                .ForMember(d => d.LastName, o => o.MapFrom(s => s.Person.LastName))
                .ForMember(d => d.Id, o => o.MapFrom(s => s.PersonUid))
                .ForMember(d => d.Provider, o => o.MapFrom(s => s.Provider))
                .ForMember(d => d.ServiceSite, o => o.MapFrom(s => s.ServiceSite))
                .ForMember(d => d.PatientPrograms, o => o.MapFrom(s => s.RelPatientProgramPatient));
            // Null birth or death dates stay null instead of being formatted. In the format, "/"
            // is the current culture's date separator, so 2 March 1980 gives "03/02/1980" under a
            // culture that uses slashes.
            CreateMap<ViewPatientBanner, PatientBannerDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.PersonUid))
                .ForMember(d => d.DateOfBirth, o => o.MapFrom(s => s.Birthdate == null ? null : ((DateTime)s.Birthdate).ToString("MM/dd/yyyy")))
                .ForMember(d => d.DateOfDeath, o => o.MapFrom(s => s.Deathdate == null ? null : ((DateTime)s.Deathdate).ToString("MM/dd/yyyy")));
            // IsMale and IsFemale check only the first letter of Gender, ignoring case: "Male" or
            // "m" sets IsMale, "F" sets IsFemale. A null or blank Gender leaves both false.
            // Condition is built from the whole row.
            CreateMap<ViewFindPatient, PatientDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.PersonUid))
                .ForMember(d => d.ExternalId, o => o.MapFrom(s => s.ExternalID))
                .ForMember(d => d.BirthDate, o => o.MapFrom(s => s.Birthdate.ToString("MM/dd/yyyy")))
                .ForMember(d => d.DeathDate, o => o.MapFrom(s => s.Deathdate.ToString("MM/dd/yyyy")))
                .ForMember(d => d.SSN, o => o.MapFrom(s => s.SocialSecurityNumber))
                .ForMember(d => d.Phone1Type, o => o.MapFrom(s => s.PhoneTypeName))
                .ForMember(d => d.Phone1Number, o => o.MapFrom(s => s.PhoneNumber))
                .ForMember(d => d.PhotoId, o => o.MapFrom(s => s.PhotoAttachmentUid.AsNullable()))
                .ForMember(d => d.IsMale, o => o.MapFrom(s => !string.IsNullOrWhiteSpace(s.Gender) && s.Gender.StartsWith("m", StringComparison.InvariantCultureIgnoreCase)))
                .ForMember(d => d.IsFemale, o => o.MapFrom(s => !string.IsNullOrWhiteSpace(s.Gender) && s.Gender.StartsWith("f", StringComparison.InvariantCultureIgnoreCase)))
                .ForMember(d => d.Condition, o => o.MapFrom(s => s))
                .ForMember(d => d.ProviderId, o => o.MapFrom(s => s.ProviderUid));
            // The header row needs only Id, ExternalId and a formatted DateOfBirth.
            CreateMap<ViewFindPatientHeaderDetails, PatientHeaderDetailsDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.PersonUid))
                .ForMember(d => d.ExternalId, o => o.MapFrom(s => s.ExternalID))
                .ForMember(d => d.DateOfBirth, o => o.MapFrom(s => s.Birthdate.ToString("MM/dd/yyyy")));
        }
    }
}
