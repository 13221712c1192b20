/*
 * Registers AutoMapper conversions between PrmHpi and three other HPI shapes: VisitHpi in both
 * directions, plus one-way maps from ViewFindCCSymptomHpi and CppHpi into PrmHpi. Each map names
 * the members that are skipped or renamed, so AutoMapper configuration validation can pass without
 * matching every property.
 */
using AutoMapper;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.FNC
{
    public class HpiMapper : Profile
    {

        public HpiMapper()
        {
            // MemberList.Source makes validation require that every PrmHpi property has a VisitHpi
            // target. The nine members listed here are exempt. DisableCtorValidation stops
            // validation from checking whether VisitHpi can be built from a constructor.
            CreateMap<PrmHpi, VisitHpi>(MemberList.Source)
                .ForSourceMember(d => d.DiagnosisCode9, o => o.DoNotValidate())
                .ForSourceMember(d => d.DiagnosisCode10, o => o.DoNotValidate())
                .ForSourceMember(d => d.DiagnosisDescription, o => o.DoNotValidate())
                .ForSourceMember(d => d.ProcedurePerformed, o => o.DoNotValidate())
                .ForSourceMember(d => d.ProcedureUid, o => o.DoNotValidate())
                .ForSourceMember(d => d.SingleSelect, o => o.DoNotValidate())
                .ForSourceMember(d => d.SnomedConceptID, o => o.DoNotValidate())
                .ForSourceMember(d => d.SymptomDisplayOrder, o => o.DoNotValidate())
                .ForSourceMember(d => d.SymptomName, o => o.DoNotValidate())
                .DisableCtorValidation();
            // The Effective* source values feed the plainly named PrmHpi fields, for example
            // EffectiveName into HpiName. Denies, FollowUpFlagNull and Notes have no source here
            // and are not written by this map.
            CreateMap<ViewFindCCSymptomHpi, PrmHpi>()
                .ForMember(d => d.Denies, o => o.Ignore())
                .ForMember(d => d.FollowUpFlagNull, o => o.Ignore())
                .ForMember(d => d.Notes, o => o.Ignore())
                .ForMember(d => d.HpiCategoryName,
                    o => o.MapFrom(s => s.EffectiveHpiCategoryName))
                .ForMember(d => d.HpiCategoryDisplayOrderNull,
                    o => o.MapFrom(s => s.EffectiveHpiCategoryDisplayOrder))
                .ForMember(d => d.HpiDisplayOrderNull,
                    o => o.MapFrom(s => s.EffectiveDisplayOrder))
                .ForMember(d => d.HpiName,
                    o => o.MapFrom(s => s.EffectiveName))
                .ForMember(d => d.SymptomDisplayOrder,
                    o => o.MapFrom(s => s.EffectiveSymptomDisplayOrder))
                .ForMember(d => d.SymptomName,
                    o => o.MapFrom(s => s.EffectiveSymptomName))
                ;
            // These are the same nine members the PrmHpi-to-VisitHpi map exempts. A PrmHpi
            // round-tripped through VisitHpi does not get them back from this map, so they keep
            // default or existing values.
            CreateMap<VisitHpi, PrmHpi>()
                .ForMember(d => d.DiagnosisCode9, o => o.Ignore())
                .ForMember(d => d.DiagnosisCode10, o => o.Ignore())
                .ForMember(d => d.DiagnosisDescription, o => o.Ignore())
                .ForMember(d => d.ProcedurePerformed, o => o.Ignore())
                .ForMember(d => d.ProcedureUid, o => o.Ignore())
                .ForMember(d => d.SingleSelect, o => o.Ignore())
                .ForMember(d => d.SnomedConceptID, o => o.Ignore())
                .ForMember(d => d.SymptomDisplayOrder, o => o.Ignore())
                .ForMember(d => d.SymptomName, o => o.Ignore());
            // Fourteen PrmHpi members are not written from CppHpi, among them the display-order,
            // follow-up, notes and diagnosis fields. Any member not listed must match a CppHpi
            // property by name, or validation fails.
            CreateMap<CppHpi, PrmHpi>()
                .ForMember(d => d.CCSystemUid, o => o.Ignore())
                .ForMember(d => d.DiagnosisCode9, o => o.Ignore())
                .ForMember(d => d.DiagnosisCode10, o => o.Ignore())
                .ForMember(d => d.DiagnosisDescription, o => o.Ignore())
                .ForMember(d => d.FollowUpFlagNull, o => o.Ignore())
                .ForMember(d => d.HpiCategoryDisplayOrderNull, o => o.Ignore())
                .ForMember(d => d.HpiDisplayOrderNull, o => o.Ignore())
                .ForMember(d => d.Notes, o => o.Ignore())
                .ForMember(d => d.ProcedurePerformed, o => o.Ignore())
                .ForMember(d => d.ProcedureUid, o => o.Ignore())
                .ForMember(d => d.SingleSelect, o => o.Ignore())
                .ForMember(d => d.SnomedConceptID, o => o.Ignore())
                .ForMember(d => d.SymptomDisplayOrder, o => o.Ignore())
                .ForMember(d => d.SymptomName, o => o.Ignore());
        }
    }
}
