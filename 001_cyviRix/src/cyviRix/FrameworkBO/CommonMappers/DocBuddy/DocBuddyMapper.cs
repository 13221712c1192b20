/*
 * AutoMapper profile that maps a patient problem diagnosis history object to its DTO. It converts
 * Inactive with ToBoolean, fills PatientProblemUid from GroupingUid, and leaves notes and visit
 * diagnosis unmapped.
 */
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.DocBuddy;
using cyviRix;

namespace cyviRix.FrameworkBO.CommonMappers.DocBuddy
{
    public class DocBuddyMapper : Profile
    {
        /// <summary>
        /// Ignored members get no value from the source, and configuration validation accepts them
        /// as unmapped on purpose.
        /// </summary>
        public DocBuddyMapper()
        {
            //map PatientProblemDiagnosisHistory to DocBuddyPatientProblemHxDto
            CreateMap<PatientProblemDiagnosisHistory, DocBuddyPatientProblemHxDto>()
                .ForMember(d => d.Inactive, o => o.MapFrom(s => s.Inactive.ToBoolean()))
                .ForMember(d => d.NotesHTML, o => o.Ignore())
                .ForMember(d => d.NotesRTF, o => o.Ignore())
                .ForMember(d => d.PatientProblemUid, o => o.MapFrom(s => s.GroupingUid))
                .ForMember(d => d.VisitDiagnosisUid, o => o.Ignore());
        }
    }
}
