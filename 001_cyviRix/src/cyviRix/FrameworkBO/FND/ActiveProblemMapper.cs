/*
 * Configures AutoMapper conversions from diagnosis-history records and problem-status list entries
 * into DTOs. The constructor registers both maps. The first map derives its description, provider
 * name, dates, notes and SNOMED concept ID through the static helpers below, and ignores many DTO
 * members so the map does not set them. The status map only renames the key; other members follow
 * AutoMapper's name matching.
 */
using AppService.Core.Models.FND.ActiveProblem;
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using System;

namespace cyviRix.FrameworkBO.FND
{
    public class ActiveProblemMapper : Profile
    {
        public ActiveProblemMapper()
        {
            // All four date members come from the same RecordDateTime. The provider's person is
            // read only when ProviderUid is not Guid.Empty, so a record without a provider gets an
            // empty name rather than touching the Provider navigation.
            CreateMap<PatientProblemDiagnosisHistory, ActiveProblemItemDto>()
                .ForMember(x => x.Description, o => o.MapFrom(s => PatientProblemDiagnosisHistoryToDescription(s)))
                .ForMember(x => x.ProblemStory, o => o.Ignore())
                .ForMember(x => x.GroupingId, o => o.MapFrom(s => s.GroupingUid))
                .ForMember(x => x.ProviderId, o => o.MapFrom(s => s.ProviderUid))
                .ForMember(x => x.VisitDiagnosisId, o => o.Ignore())
                .ForMember(x => x.ProviderName, o => o.MapFrom(s => s.ProviderUid == Guid.Empty ? string.Empty : s.Provider.Person.FullName))
                .ForMember(x => x.IsCompleteNote, o => o.Ignore())
                .ForMember(x => x.ReasonForDeleteRequired, o => o.Ignore())
                .ForMember(x => x.DxTileConfigurationId, o => o.Ignore())
                .ForMember(x => x.HCCDiseaseDSTValue, o => o.Ignore())
                .ForMember(x => x.CurrentAssessment, o => o.Ignore())
                .ForMember(x => x.CurrentDxPlan, o => o.Ignore())
                .ForMember(x => x.PreviousAssessment, o => o.Ignore())
                .ForMember(x => x.PreviousDxPlan, o => o.Ignore())
                .ForMember(x => x.CurrentUserPreviousAssessment, o => o.Ignore())
                .ForMember(x => x.CurrentUserPreviousDxPlan, o => o.Ignore())
                .ForMember(x => x.PreviousDxPlanSameNoteType, o => o.Ignore())
                .ForMember(x => x.LastDiagnosisDate, o => o.MapFrom(s => FixDate(s.RecordDateTime)))
                .ForMember(x => x.ActiveDate, o => o.MapFrom(s => FixDate(s.RecordDateTime)))
                .ForMember(x => x.InactiveDate, o => o.MapFrom(s => FixDate(s.RecordDateTime)))
                .ForMember(x => x.RecordedDate, o => o.MapFrom(s => FixDate(s.RecordDateTime)))
                .ForMember(x => x.DiagnosisType, o => o.MapFrom(s => s.VisitDiagnosisType))
                .ForMember(x => x.Notes, o => o.MapFrom(s => PlainToHTML(s.Notes)))
                .ForMember(x => x.ImoCategory, o => o.Ignore())
                .ForMember(x => x.SortTag, o => o.Ignore())
                .ForMember(x => x.OccurrenceCount, o => o.Ignore())
                .ForMember(x => x.RelatedVisitPresent, o => o.Ignore())
                .ForMember(x => x.SnomedConceptID, o => o.MapFrom(s => GetSnomedConceptID(s)));
            // ProblemStatusUid is copied into ProblemStatusId.
            CreateMap<ListProblemStatus, ProblemStatusItemDto>()
                .ForMember(x => x.ProblemStatusId, o => o.MapFrom(s => s.ProblemStatusUid));
        }
        /// <summary>
        /// Returns the nullable value unchanged, so a missing RecordDateTime stays null in every
        /// date member.
        /// </summary>
        static DateTime? FixDate(DateTime? dt)
        {
            if (dt.HasValue)
            {
                return dt.Value;
            }
            return null;
        }

        /// <summary>
        /// Patient problems show their own Name. Other records show the code in brackets before the
        /// description, e.g. Code10 "X1" with CodeDescription "Sample" gives "(X1) Sample". With no
        /// code, only the description is shown.
        /// </summary>
        static string PatientProblemDiagnosisHistoryToDescription(PatientProblemDiagnosisHistory src)
        {
            if (src.IsPatientProblem)
                return src.Name;

            if (!string.IsNullOrEmpty(src.Code10))
                return string.Format("({0}) {1}", src.Code10, src.CodeDescription);

            return src.CodeDescription;
        }

        /// <summary>
        /// Only patient problems with a linked disease and a non-empty concept ID yield that ID.
        /// Every other case yields an empty string, not null, and Disease is read only after
        /// DiseaseUid is checked.
        /// </summary>
        static string GetSnomedConceptID(PatientProblemDiagnosisHistory src)
        {
            if (src.IsPatientProblem && (src.DiseaseUid != Guid.Empty) &&
                (!string.IsNullOrEmpty(src.Disease.SnomedConceptID)))
                return src.Disease.SnomedConceptID;

            return string.Empty;
        }

        /// <summary>
        /// Null or empty text gives null. Any exception thrown during conversion is caught, so the
        /// result is also null in that case.
        /// </summary>
        static string PlainToHTML(string text)
        {
            string html = null;
            if (string.IsNullOrEmpty(text)) return html;
            try
            {
                html = StringConverts.BodyOnly(StringConverts.ConvertTextToHtml(text));
            }
            catch { }
            return html;
        }
    }
}
