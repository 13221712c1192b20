/*
 * Registers two AutoMapper maps that fill visit assessment DTOs. One reads DataRow columns by name
 * into HistoricalVisitAssessmentDto, and the other copies VisitAssessmentForm members into
 * VisitAssessmentDto. Both skip Score and send the grouping id through AsNonNullableGuid, so a
 * missing grouping becomes Guid.Empty instead of failing.
 */
using System;
using AppService.Core.Models.FND.VisitAssessment;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers
{
    public class VisitAssessmentFormMapper : Profile
    {
        public VisitAssessmentFormMapper()
        {
            // Columns are read by name, so the row must carry every one listed here. AllowMulti is
            // parsed from its text, so a value of True or False works, while DBNull turns into an
            // empty string and throws.
            this.CreateMap<System.Data.DataRow, HistoricalVisitAssessmentDto>()
            .ForMember(d => d.VisitId, o => o.MapFrom(s => s["VisitUid"]))
            .ForMember(d => d.VisitAssessmentFormId, o => o.MapFrom(s => s["VisitAssessmentFormUid"]))
            .ForMember(d => d.Name, o => o.MapFrom(s => s["Name"]))
            .ForMember(d => d.Data, o => o.MapFrom(s => s["Data"]))
            .ForMember(d => d.Text, o => o.MapFrom(s => s["Text"]))
            .ForMember(d => d.Score, o => o.Ignore())
            .ForMember(d => d.DisplayOrder, o => o.MapFrom(s => s["DisplayOrder"]))
            .ForMember(d => d.Date, o => o.MapFrom(s => s["LastModifiedDate"]))
            .ForMember(d => d.VisitDate, o => o.MapFrom(s => s["VisitDate"]))
            .ForMember(d => d.Count, o => o.MapFrom(s => s["Count"]))
            .ForMember(d => d.AssessmentFormId, o => o.MapFrom(s => s["AssessmentFormUid"]))
            .ForMember(d => d.GroupingId, o => o.MapFrom(s => AsNonNullableGuid(s["GroupingUid"])))
            .ForMember(d => d.AllowMulti, o => o.MapFrom(s => bool.Parse(s["AllowMulti"].ToString())));


            this.CreateMap<VisitAssessmentForm, VisitAssessmentDto>()
            .ForMember(d => d.VisitId, o => o.MapFrom(s => s.VisitUid))
            .ForMember(d => d.VisitAssessmentFormId, o => o.MapFrom(s => s.VisitAssessmentFormUid))
            .ForMember(d => d.Name, o => o.MapFrom(s => s.Name))
            .ForMember(d => d.Data, o => o.MapFrom(s => s.Data))
            .ForMember(d => d.Text, o => o.MapFrom(s => s.Text))
            .ForMember(d => d.Score, o => o.Ignore())
            .ForMember(d => d.DisplayOrder, o => o.MapFrom(s => s.DisplayOrder))
            .ForMember(d => d.Date, o => o.MapFrom(s => s.LastModifiedDate))
            .ForMember(d => d.VisitDate, o => o.MapFrom(s => s.VisitDate))
            .ForMember(d => d.AssessmentFormId, o => o.MapFrom(s => s.AssessmentFormUid))
            .ForMember(d => d.GroupingId, o => o.MapFrom(s => AsNonNullableGuid(s.GroupingUid)));
        }
        /// <summary>
        /// Returns Guid.Empty for null or DBNull; otherwise it parses the value's text, so a Guid
        /// or a GUID string both work and any other text throws FormatException.
        /// </summary>
        public Guid AsNonNullableGuid(object o) 
        {
            return (o == null || o == DBNull.Value) ? Guid.Empty : Guid.Parse(o.ToString());
        }
    }
}
