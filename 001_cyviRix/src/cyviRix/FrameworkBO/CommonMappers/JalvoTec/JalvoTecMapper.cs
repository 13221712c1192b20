using AppService.Core.Models.JalvoTec;
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.CommonMappers.JalvoTec
{
    /// <summary>
    /// Provides AutoMapper mappings for JalvoTec models.
    /// </summary>
    public class JalvoTecMapper : Profile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JalvoTecMapper"/> class and configures mappings.
        /// </summary>
        public JalvoTecMapper()
        {
            // Mapping for PatientProblemDiagnosisHistory to JalvoTecPatientProblemHxDto
            CreateMap<PatientProblemDiagnosisHistory, JalvoTecPatientProblemHxDto>()
                .ForMember(d => d.Inactive, o => o.MapFrom(s => !s.IsActive))
                .ForMember(d => d.IsPatientProblem, o => o.MapFrom(s => s.IsPatientProblem))
                .ForMember(d => d.HccCommunityFactors, o => o.Ignore())
                .ForMember(d => d.LexicalCode, o => o.Ignore())
                .ForMember(d => d.HccModelCat, o => o.Ignore())
                .ForMember(d => d.Notes, o => o.Ignore())
                .ForMember(d => d.PatientProblemUid, o => o.MapFrom(s => s.GroupingUid))
                .ForMember(d => d.VisitDiagnosisUid, o => o.Ignore())
                .ForMember(d => d.VisitDate, o => o.MapFrom(s => s.Visit.VisitDate))
                .ForMember(d => d.VisitUid, o => o.MapFrom(s => s.VisitUid))
                .ForMember(d => d.Name, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.Code9, o => o.MapFrom(s => s.Code9))
                .ForMember(d => d.Code10, o => o.MapFrom(s => s.Code10))
                .ForMember(d => d.OnsetDate, o => o.MapFrom(s => s.OnsetDate))
                .ForMember(d => d.LastDiagnosisDate, o => o.MapFrom(s => s.LastDiagnosisDate));

            // Mapping for VisitDiagnosis to TelsaLiaVisitDiagnosisDto
            CreateMap<VisitDiagnosis, TelsaLiaVisitDiagnosisDto>()
                .ForMember(d => d.VisitUid, o => o.MapFrom(s => s.VisitUid))
                .ForMember(d => d.VisitDiagnosisUid, o => o.MapFrom(s => s.VisitDiagnosisUid))
                .ForMember(d => d.VisitDate, o => o.MapFrom(s => s.Visit.VisitDate))
                .ForMember(d => d.Name, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.Code10, o => o.MapFrom(s => s.Code10))
                .ForMember(d => d.Notes, o => o.MapFrom(s => s.Notes))
                .ForMember(d => d.DisplayOrder, o => o.MapFrom(s => s.DisplayOrder))
                .ForMember(d => d.LexicalCode, o => o.MapFrom(s => (long?)s.LexicalCode))
                .ForMember(d => d.HccModelCat, o => o.MapFrom(s => (int?)s.HccModelCat))
                .ForMember(d => d.HccCommunityFactors, o => o.MapFrom(s => (decimal?)s.HccCommunityFactors));
        }
    }
}
