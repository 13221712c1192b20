/*
 * Defines AutoMapper profiles that turn business-object list records into list DTOs. Each
 * constructor registers its maps when the profile is added to a mapper configuration, and the
 * profiles share no state. Most maps rename the source's Uid key to Id, Name to Description and
 * ExternalID to ExternalId. Destination members with no rule fall back to AutoMapper's same-name
 * matching. Members marked Ignore are not written by the map, so they keep whatever the
 * destination object already holds.
 */
using AppService.Core.Models.Lists;
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using static AppService.Core.Models.Lists.ChargeTicketDiagnosisGroupDto;
using static AppService.Core.Models.Lists.CtReconciliationDto;

namespace cyviRix.FrameworkBO.CommonMappers.Lists
{
    /// <summary>
    /// Maps diagnosis rows and diagnosis categories into the group DTO and its nested diagnosis
    /// type.
    /// </summary>
    public class ChargeTicketDiagnosisMapper : Profile
    {
        public ChargeTicketDiagnosisMapper()
        {
            // ChargeTicketDiagnosisId is ignored, so a mapped diagnosis never takes an identifier
            // from the source row. Only the ICD-10 and ICD-9 code fields and the description are
            // renamed explicitly.
            CreateMap<RelChargeTicketDiagnosis, ChargeTicketDiagnosisGroupDto.ChargeTicketDiagnosis>()
                .ForMember(d => d.ChargeTicketDiagnosisId, o => { o.Ignore(); })
                .ForMember(d => d.DiagnosisCode10, o => { o.MapFrom(s => s.Code10); })
                .ForMember(d => d.DiagnosisCode9, o => { o.MapFrom(s => s.Code9); })
                .ForMember(d => d.DiagnosisName, o => { o.MapFrom(s => s.CodeDescription); });

            // Only the category id and name come from the source. Diagnoses and DisplayOrder are
            // ignored, so a freshly mapped group has whatever defaults the DTO gives them until a
            // caller fills them.
            CreateMap<ListDiagnosisCategory, ChargeTicketDiagnosisGroupDto>()
                .ForMember(d => d.DiagnosisCategoryId, o => { o.MapFrom(s => s.DiagnosisCategoryUid); })
                .ForMember(d => d.Diagnoses, o => { o.Ignore(); })
                .ForMember(d => d.DiagnosisCategoryName, o => { o.MapFrom(s => s.Name); })
                .ForMember(d => d.DisplayOrder, o => { o.Ignore(); });
        }
    }

    public class DominantHandMapper : Profile
    {
        public DominantHandMapper()
        {
            CreateMap<ListDominantHand, DominantHandDto>()
                .ForMember(d => d.Id, o => { o.MapFrom(s => s.DominantHandUid); })
                .ForMember(d => d.Description, o => { o.MapFrom(s => s.Name); })
                .ForMember(d => d.ExternalId, o => { o.MapFrom(s => s.ExternalID); })
                ;
        }
    }
    public class EthnicityMapper : Profile
    {
        public EthnicityMapper()
        {
            CreateMap<ListEthnicity, EthnicityDto>()
                .ForMember(d => d.Id, o => { o.MapFrom(s => s.EthnicityUid); })
                .ForMember(d => d.Description, o => { o.MapFrom(s => s.Name); })
                .ForMember(d => d.ExternalId, o => { o.MapFrom(s => s.ExternalID); })
                ;
        }
    }
    /// <summary>
    /// Shares ListFilter as its source with MessageFilterMapper. The two DTOs differ only in the
    /// extra members this map ignores.
    /// </summary>
    public class ExternalPatientFilterMapper : Profile
    {
        public ExternalPatientFilterMapper()
        {
            CreateMap<ListFilter, ExternalPatientFilterDto>()
                .ForMember(d => d.Id, o => { o.MapFrom(s => s.FilterUid); })
                .ForMember(d => d.Description, o => { o.MapFrom(s => s.Name); })
                .ForMember(d => d.ExternalId, o => { o.MapFrom(s => s.ExternalID); })
                .ForMember(d => d.ExternalTypeId, o => { o.Ignore(); })
                .ForMember(d => d.ServiceSite, o => { o.Ignore(); })
                ;
        }
    }

    public class GenderMapper : Profile
    {
        public GenderMapper()
        {
            // Unlike the other list maps, this one has no explicit Description rule. ANSICode is
            // routed to AnsiCode by an explicit rule.
            CreateMap<ListGender, GenderDto>()
                .ForMember(d => d.Id, o => { o.MapFrom(s => s.GenderUid); })
                .ForMember(d => d.AnsiCode, o => { o.MapFrom(s => s.ANSICode); })
                .ForMember(d => d.ExternalId, o => { o.MapFrom(s => s.ExternalID); })
                ;
        }
    }
    public class LanguageMapper : Profile
    {
        public LanguageMapper()
        {
            CreateMap<ListLanguage, LanguageDto>()
                .ForMember(d => d.Id, o => { o.MapFrom(s => s.LanguageUid); })
                .ForMember(d => d.Description, o => { o.MapFrom(s => s.Name); })
                .ForMember(d => d.ExternalId, o => { o.MapFrom(s => s.ExternalID); })
                ;
        }
    }
    public class MaritalStatusMapper : Profile
    {
        public MaritalStatusMapper()
        {
            CreateMap<ListMaritalStatus, MaritalStatusDto>()
                .ForMember(d => d.Id, o => { o.MapFrom(s => s.MaritalStatusUid); })
                .ForMember(d => d.Description, o => { o.MapFrom(s => s.Name); })
                .ForMember(d => d.ExternalId, o => { o.MapFrom(s => s.ExternalID); })
                ;
        }
    }
    public class MessageFilterMapper : Profile
    {
        public MessageFilterMapper()
        {
            CreateMap<ListFilter, MessageFilterDto>()
                .ForMember(d => d.Id, o => { o.MapFrom(s => s.FilterUid); })
                .ForMember(d => d.Description, o => { o.MapFrom(s => s.Name); })
                .ForMember(d => d.ExternalId, o => { o.MapFrom(s => s.ExternalID); })
                ;
        }
    }
    public class PhoneTypeMapper : Profile
    {
        public PhoneTypeMapper()
        {
            CreateMap<ListPhoneType, PhoneTypeDto>()
                .ForMember(d => d.Id, o => { o.MapFrom(s => s.PhoneTypeUid); })
                .ForMember(d => d.Description, o => { o.MapFrom(s => s.Name); })
                .ForMember(d => d.ExternalId, o => { o.MapFrom(s => s.ExternalID); })
                ;
        }
    }
    public class RaceMapper : Profile
    {
        public RaceMapper()
        {
            // No ExternalId rule is given here, unlike most of the other list maps, so any such
            // member depends on same-name matching alone.
            CreateMap<ListRace, RaceDto>()
                .ForMember(d => d.Id, o => { o.MapFrom(s => s.RaceUid); })
                .ForMember(d => d.Description, o => { o.MapFrom(s => s.Name); })
                ;
        }
    }
    public class StateMapper : Profile
    {
        public StateMapper()
        {
            // Has no member rules, so every StateDto member is filled only through AutoMapper's
            // default name matching against ListState.
            CreateMap<ListState, StateDto>()
                ;
        }
    }
}
