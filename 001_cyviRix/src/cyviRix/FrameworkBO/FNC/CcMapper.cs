/*
 * Registers AutoMapper conversions between CppCC, PrmCC, DxDto, VisitCC, ViewFindCCSymptom and
 * VisitHpi, with PrmCC as the source or target of every map. Members not named in a map are copied
 * by matching name, so only renamed and deliberately skipped members are listed. The symptom and
 * system names are renamed between the CC-prefixed forms and the plain PrmCC forms in both
 * directions. Each Ignore keeps a destination member untouched and also out of configuration
 * validation.
 */
using AutoMapper;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.FNC
{
    public class CcMapper : Profile
    {
        public CcMapper()
        {
            // The diagnosis fields, notes and follow-up flag have no CppCC counterpart, so they
            // are ignored rather than failing validation.
            CreateMap<CppCC, PrmCC>()
              .ForMember(d => d.DiagnosisCode9, o => o.Ignore())
              .ForMember(d => d.DiagnosisCode10, o => o.Ignore())
              .ForMember(d => d.DiagnosisDescription, o => o.Ignore())
              .ForMember(d => d.FollowupFlagNull, o => o.Ignore())
              .ForMember(d => d.Notes, o => o.Ignore())
              .ForMember(d => d.RelCCSystemSymptomUid, o => o.Ignore())
              .ForMember(d => d.SymptomName, o => o.MapFrom(s => s.CCSymptomName))
              .ForMember(d => d.SystemName, o => o.MapFrom(s => s.CCSystemName))
              ;

            // Diagnosis fields are renamed into DxDto; the ignored coding and display members are
            // left at their defaults.
            CreateMap<PrmCC, DxDto>()
              .ForMember(d => d.Code9, o => o.MapFrom(s => s.DiagnosisCode9))
              .ForMember(d => d.Code10, o => o.MapFrom(s => s.DiagnosisCode10))
              .ForMember(d => d.CodeDescription, o => o.MapFrom(s => s.DiagnosisDescription))
              .ForMember(d => d.DSMAxis, o => o.Ignore())
              .ForMember(d => d.HccCommunityFactorsNull, o => o.Ignore())
              .ForMember(d => d.HccModelCatNull, o => o.Ignore())
              .ForMember(d => d.LexicalCodeNull, o => o.Ignore())
              .ForMember(d => d.LifeLong, o => o.Ignore())
              .ForMember(d => d.PanelUid, o => o.Ignore())
              .ForMember(d => d.SnomedCTConceptIdNull, o => o.Ignore())
              .ForMember(x => x.Sort2Bottom, o => o.Ignore())
              .ForMember(d => d.ParentLexicalCodeNull, o => o.Ignore())
              .ForMember(d => d.PrimaryLexicalDescription, o => o.Ignore())
              ;

            // MemberList.Source makes validation require every PrmCC member to be used, so the
            // three diagnosis members that VisitCC does not take are exempted.
            CreateMap<PrmCC, VisitCC>(MemberList.Source)
              .ForMember(d => d.CCSymptomName, o => o.MapFrom(s => s.SymptomName))
              .ForMember(d => d.CCSystemName, o => o.MapFrom(s => s.SystemName))
              .ForSourceMember(s=>s.DiagnosisCode9, o=>o.DoNotValidate())
              .ForSourceMember(s=>s.DiagnosisCode10, o=>o.DoNotValidate())
              .ForSourceMember(s=>s.DiagnosisDescription, o=>o.DoNotValidate())
              .DisableCtorValidation()
              ;

            // EffectiveName and EffectiveSystemName become PrmCC's symptom and system names.
            CreateMap<ViewFindCCSymptom, PrmCC>()
              .ForMember(d => d.FollowupFlagNull, o => o.Ignore())
              .ForMember(d => d.Notes, o => o.MapFrom(s => ViewFindCCSymptomToNotes(s)))
              .ForMember(d => d.SymptomName, o => o.MapFrom(s => s.EffectiveName))
              .ForMember(d => d.SystemName, o => o.MapFrom(s => s.EffectiveSystemName))
              ;

            CreateMap<VisitCC, PrmCC>()
              .ForMember(d => d.DiagnosisCode9, o => o.Ignore())
              .ForMember(d => d.DiagnosisCode10, o => o.Ignore())
              .ForMember(d => d.DiagnosisDescription, o => o.Ignore())
              .ForMember(d => d.SymptomName, o => o.MapFrom(s=>s.CCSymptomName))
              .ForMember(d => d.SystemName, o => o.MapFrom(s=>s.CCSystemName))
              ;

            // Names, preposition and diagnosis fields are ignored, so those PrmCC members keep
            // their defaults when mapped from VisitHpi.
            CreateMap<VisitHpi, PrmCC>()
              .ForMember(d => d.DiagnosisCode9, o => o.Ignore())
              .ForMember(d => d.DiagnosisCode10, o => o.Ignore())
              .ForMember(d => d.DiagnosisDescription, o => o.Ignore())
              .ForMember(d => d.Preposition, o => o.Ignore())
              .ForMember(d => d.RelCCSystemSymptomUid, o => o.Ignore())
              .ForMember(d => d.SymptomName, o => o.Ignore())
              .ForMember(d => d.SystemName, o => o.Ignore())
              ;
        }

        /// <summary>
        /// Returns null for every input, so Notes mapped from ViewFindCCSymptom is always null.
        /// </summary>
        private static string ViewFindCCSymptomToNotes(ViewFindCCSymptom src)
        {
            return null;
        }
    }
}
