/*
 * AutoMapper profile mapping ListReportRdl entities to ReportDefinitionDto, copying report uid,
 * RDL uid, name, definition text and user-defined flag onto the DTO's renamed members.
 */
using AppService.Core.Models.Lists;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Lists
{
    public class ReportDefinitionMapper : Profile
    {
        public ReportDefinitionMapper()
        {
            CreateMap<ListReportRdl, ReportDefinitionDto>()
                .ForMember(x => x.ReportId, o => o.MapFrom(s => s.ReportUid))
                .ForMember(x => x.ReportRdlId, o => o.MapFrom(s => s.ReportRdlUid))
                .ForMember(x => x.Name, o => o.MapFrom(s => s.Name))
                .ForMember(x => x.Definition, o => o.MapFrom(s => s.ReportDefinition))
                .ForMember(x => x.UserDefined, o => o.MapFrom(s => s.IsUserDefined));
        }
    }
}
