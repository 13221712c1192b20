/*
 * Declares AutoMapper maps that turn many diagnosis record types into the shared DxDto shape, and
 * turn DxDto back into VisitDiagnosis. Imo results can reach DxDto in two ways: directly, or
 * through SuspectedDiagnosis and then its own DxDto map. Both ways use the same string-to-number
 * resolvers, so the numeric fields come out alike. The maps hold no state of their own and run
 * only when a mapper built from this profile is used. Most destination members are filled by
 * AutoMapper's name matching, and the ForMember calls handle only renamed, converted or skipped
 * members.
 */
using AutoMapper;
using System.Collections.Generic;
using System.Linq;
using static AppService.Core.Models.IMO.ImoProblem.Results.ImoTermDto;
using cyviRix.FrameworkBO.Mappers;
using cyviRix.FrameworkBO.Mappers.ValueConverters;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.FNC
{
    /// <summary>
    /// AutoMapper profile whose maps are all registered in the constructor, so adding the profile
    /// to a mapper configuration is enough to use them.
    /// </summary>
    public class DiagnosisMapper : Profile
    {
        public DiagnosisMapper()
        {
            // MemberList.Source makes validation check that every DxDto member reaches
            // VisitDiagnosis, not the other way round. DoNotValidate exempts the three source
            // members that have no target. PrimaryLexicalDescription is renamed here, and the
            // reverse map below renames it back.
            CreateMap<DxDto, VisitDiagnosis>(MemberList.Source)
                .ForSourceMember(x => x.Sort2Bottom, o => o.DoNotValidate())
                .ForSourceMember(x => x.PanelUid, o => o.DoNotValidate())
                .ForSourceMember(x => x.SetHcc, o => o.DoNotValidate())
                .ForMember(x => x.LexicalDescription, o => o.MapFrom(s => s.PrimaryLexicalDescription))
                .ForBusinessObject(true);

            // The Ignore list covers the DxDto members that this source has no value for; without
            // it, default destination validation would reject the map.
            CreateMap<IDiagnosis, DxDto>()
                .ForMember(x => x.DSMAxis, o => o.Ignore())
                .ForMember(x => x.FollowUpFlagNull, o => o.Ignore())
                .ForMember(x => x.HccCommunityFactorsNull, o => o.Ignore())
                .ForMember(x => x.HccModelCatNull, o => o.Ignore())
                .ForMember(x => x.LexicalCodeNull, o => o.Ignore())
                .ForMember(x => x.LifeLong, o => o.Ignore())
                .ForMember(x => x.Notes, o => o.Ignore())
                .ForMember(x => x.PanelUid, o => o.Ignore())
                .ForMember(x => x.SnomedCTConceptIdNull, o => o.Ignore())
                .ForMember(x => x.Sort2Bottom, o => o.Ignore())
                .ForMember(d => d.ParentLexicalCodeNull, o => o.Ignore())
                .ForMember(d => d.PrimaryLexicalDescription, o => o.Ignore());

            // Same as the IDiagnosis map, except that HccCommunityFactorsNull is not ignored, so
            // it is filled by name matching from this source.
            CreateMap<IDiagnosisHcc, DxDto>()
                .ForMember(x => x.DSMAxis, o => o.Ignore())
                .ForMember(x => x.FollowUpFlagNull, o => o.Ignore())
                .ForMember(x => x.HccModelCatNull, o => o.Ignore())
                .ForMember(x => x.LexicalCodeNull, o => o.Ignore())
                .ForMember(x => x.LifeLong, o => o.Ignore())
                .ForMember(x => x.Notes, o => o.Ignore())
                .ForMember(x => x.PanelUid, o => o.Ignore())
                .ForMember(x => x.SnomedCTConceptIdNull, o => o.Ignore())
                .ForMember(x => x.Sort2Bottom, o => o.Ignore())
                .ForMember(d => d.ParentLexicalCodeNull, o => o.Ignore())
                .ForMember(d => d.PrimaryLexicalDescription, o => o.Ignore());

            // Reverse of the DxDto to VisitDiagnosis map. Sort2Bottom is dropped in both
            // directions, so a round trip does not keep it.
            CreateMap<VisitDiagnosis, DxDto>()
                .ForMember(x => x.Sort2Bottom, o => o.Ignore())
                .ForMember(x => x.PrimaryLexicalDescription, o => o.MapFrom(s => s.LexicalDescription));

            // The nullable *Null members of DxDto take their values from the source's unsuffixed
            // properties. PanelUid and PrimaryLexicalDescription are not listed, so AutoMapper
            // matches them by name.
            CreateMap<ChargeTicketItemDiagnosis, DxDto>()
                .ForMember(x => x.DSMAxis, o => o.Ignore())
                .ForMember(x => x.FollowUpFlagNull, o => o.Ignore())
                .ForMember(x => x.HccCommunityFactorsNull, o => o.MapFrom(s => s.HccCommunityFactors))
                .ForMember(x => x.HccModelCatNull, o => o.MapFrom(s => s.HccModelCat))
                .ForMember(x => x.LexicalCodeNull, o => o.MapFrom(s => s.LexicalCode))
                .ForMember(x => x.LifeLong, o => o.Ignore())
                .ForMember(x => x.Notes, o => o.Ignore())
                .ForMember(x => x.SnomedCTConceptIdNull, o => o.MapFrom(s => s.SnomedCTConceptId))
                .ForMember(x => x.Sort2Bottom, o => o.Ignore())
                .ForMember(x => x.ParentLexicalCodeNull, o => o.MapFrom(s => s.ParentLexicalCode));

            // Same ignore set as the SuperbillDiagnosis map. Unlike the IDiagnosis map,
            // SnomedCTConceptIdNull is left to name matching here.
            CreateMap<CppDiagnosis, DxDto>()
                .ForMember(x => x.DSMAxis, o => o.Ignore())
                .ForMember(x => x.FollowUpFlagNull, o => o.Ignore())
                .ForMember(x => x.HccCommunityFactorsNull, o => o.Ignore())
                .ForMember(x => x.HccModelCatNull, o => o.Ignore())
                .ForMember(x => x.LexicalCodeNull, o => o.Ignore())
                .ForMember(x => x.LifeLong, o => o.Ignore())
                .ForMember(x => x.Notes, o => o.Ignore())
                .ForMember(x => x.PanelUid, o => o.Ignore())
                .ForMember(x => x.Sort2Bottom, o => o.Ignore())
                .ForMember(d => d.ParentLexicalCodeNull, o => o.Ignore())
                .ForMember(d => d.PrimaryLexicalDescription, o => o.Ignore());

            // Only four members are configured. DSMAxis, LifeLong, Notes and the Hcc and lexical
            // *Null members are all left to name matching.
            CreateMap<PatientProblemDiagnosisHistory, DxDto>()
                .ForMember(x => x.FollowUpFlagNull, o => o.Ignore())
                .ForMember(x => x.PanelUid, o => o.Ignore())
                .ForMember(x => x.Sort2Bottom, o => o.Ignore())
                .ForMember(x => x.PrimaryLexicalDescription, o => o.MapFrom(s => s.LexicalDescription));

            // Same ignore set as the CppDiagnosis map. Anything not ignored is copied by name.
            CreateMap<SuperbillDiagnosis, DxDto>()
                .ForMember(x => x.DSMAxis, o => o.Ignore())
                .ForMember(x => x.FollowUpFlagNull, o => o.Ignore())
                .ForMember(x => x.HccCommunityFactorsNull, o => o.Ignore())
                .ForMember(x => x.HccModelCatNull, o => o.Ignore())
                .ForMember(x => x.LexicalCodeNull, o => o.Ignore())
                .ForMember(x => x.LifeLong, o => o.Ignore())
                .ForMember(x => x.Notes, o => o.Ignore())
                .ForMember(x => x.PanelUid, o => o.Ignore())
                .ForMember(x => x.Sort2Bottom, o => o.Ignore())
                .ForMember(d => d.ParentLexicalCodeNull, o => o.Ignore())
                .ForMember(d => d.PrimaryLexicalDescription, o => o.Ignore());

            // Maps DxDto to DxDto member by member with the same names, which allows copying one
            // DxDto into a new or existing one.
            CreateMap<DxDto, DxDto>();

            // from Imo
            CreateMap<ImoDiagnosisDto, DxDto>()
                .ForMember(x => x.Code10, o => o.MapFrom(s => s.Icd10Code))
                .ForMember(x => x.Code9, o => o.MapFrom(s => s.Icd9Code))
                .ForMember(x => x.CodeDescription, o => o.MapFrom(s => s.Description))
                .ForMember(x => x.DSMAxis, o =>
                {
                    // The condition sees the already resolved Dsm string. When it is null or
                    // empty, the destination member is not written at all. For example, a Dsm of
                    // "" leaves DSMAxis at its default on a new DxDto, or keeps its current value
                    // when mapping onto an existing one.
                    o.Condition((s, d, sMember, dMember, c) => !string.IsNullOrEmpty(sMember));
                    // The value source is set after the condition, and that condition tests this
                    // resolved Dsm value.
                    o.MapFrom(s => s.Dsm);
                })
                .ForMember(x => x.LexicalCodeNull, o => o.MapFrom<string>(new StringToLongNullResolver(), s => s.PrimaryLexicalCode))
                .ForMember(x => x.HccCommunityFactorsNull, o => o.MapFrom<string>(new StringToDecimalNullResolver(), s => s.Icd10Rafs.FirstOrDefault()))
                .ForMember(x => x.HccModelCatNull, o => o.MapFrom<string>(new StringToIntNullResolver(), s => s.Icd10HccModelCat))
                .ForMember(x => x.SnomedCTConceptIdNull, o => o.MapFrom<string>(new StringToLongNullResolver(), s => s.SnomedCode))
                .ForMember(x => x.ParentLexicalCodeNull, o => o.MapFrom<string>(new StringToLongNullResolver(), s => s.ParentLexicalCode))
                .ForMember(x => x.LifeLong, o => o.Ignore())
                .ForMember(x => x.Sort2Bottom, o => o.Ignore())
                .ForMember(x => x.FollowUpFlagNull, o => o.Ignore())
                .ForMember(x => x.Notes, o => o.Ignore())
                .ForMember(x => x.PanelUid, o => o.Ignore());

            // MemberList.Source again validates from the Imo side. The four DoNotValidate members
            // have no SuspectedDiagnosis target. The generic arguments of ForMemberUseResolver
            // give the source type, destination type, selected value type and result type. The
            // five-argument form first picks Icd10Rafs and then reduces it to its first string
            // with FirstOrDefault before the decimal resolver runs.
            CreateMap<ImoDiagnosisDto, SuspectedDiagnosis>(MemberList.Source)
                .ForSourceMember(x => x.Icd10Description, o => o.DoNotValidate())
                .ForSourceMember(x => x.Dsm, o => o.DoNotValidate())
                .ForSourceMember(x => x.LexCode, o => o.DoNotValidate())
                .ForSourceMember(x => x.NonSpecificCodeFlag, o => o.DoNotValidate())
                .ForMember(x => x.Code, o => o.MapFrom(s => s.Icd9Code))
                .ForMember(x => x.Code10, o => o.MapFrom(s => s.Icd10Code))
                .ForMember(x => x.Name, o => o.MapFrom(s => s.Description))
                .ForMember(x => x.LexicalDescription, o => o.MapFrom(s => s.PrimaryLexicalDescription))
                .ForMemberUseResolver<ImoDiagnosisDto, SuspectedDiagnosis, string, long?>(x => x.LexicalCodeNull, new StringToLongNullResolver(), s => s.PrimaryLexicalCode)
                .ForMemberUseResolver<ImoDiagnosisDto, SuspectedDiagnosis, IEnumerable<string>, string, decimal?>(x => x.HccCommunityFactorsNull, new StringToDecimalNullResolver(), s => s.Icd10Rafs, v => v.FirstOrDefault())
                .ForMemberUseResolver<ImoDiagnosisDto, SuspectedDiagnosis, string, int?>(x => x.HccModelCatNull, new StringToIntNullResolver(), s => s.Icd10HccModelCat)
                .ForMemberUseResolver<ImoDiagnosisDto, SuspectedDiagnosis, string, long?>(x => x.SnomedCTConceptIdNull, new StringToLongNullResolver(), s => s.SnomedCode)
                .ForMemberUseResolver<ImoDiagnosisDto, SuspectedDiagnosis, string, long?>(x => x.ParentLexicalCodeNull, new StringToLongNullResolver(), s => s.ParentLexicalCode)
                .ForBusinessObject(true);
        
            // Undoes the Code and Name renames made when SuspectedDiagnosis was built from Imo
            // data. Code10 and the *Null members share their names with DxDto, so they copy across
            // without configuration.
            CreateMap<SuspectedDiagnosis, DxDto>()
                .ForMember(x => x.Code9, o => o.MapFrom(s => s.Code))
                .ForMember(x => x.CodeDescription, o => o.MapFrom(s => s.Name))
                .ForMember(x => x.PrimaryLexicalDescription, o => o.MapFrom(s => s.LexicalDescription))
                .ForMember(x => x.LifeLong, o => o.Ignore())                
                .ForMember(x => x.Sort2Bottom, o => o.Ignore())
                .ForMember(x => x.FollowUpFlagNull, o => o.Ignore())
                .ForMember(x => x.Notes, o => o.Ignore())
                .ForMember(x => x.PanelUid, o => o.Ignore());

        }
    }
}
