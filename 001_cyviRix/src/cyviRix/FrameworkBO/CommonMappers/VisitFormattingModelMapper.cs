/*
 * Registers the map from ListFormattingTemplate to VisitFormattingModelDto, taking Id from
 * FormattingTemplateUid and leaving every other member to AutoMapper's name matching.
 */
using AutoMapper;

using cyviRix.Prm.BusinessObject;

using AppService.Core.Models.Common;
using AppService.Frameworks.Core.Extensions;

namespace cyviRix.FrameworkBO.CommonMappers
{
    public class VisitFormattingModelMapper : Profile
    {
        public VisitFormattingModelMapper()
        {
            CreateMap<ListFormattingTemplate, VisitFormattingModelDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.FormattingTemplateUid))
                ;
        }
    }
}
