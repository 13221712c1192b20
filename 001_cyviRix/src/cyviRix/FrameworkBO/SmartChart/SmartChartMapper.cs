/*
 * Configures AutoMapper conversions in three groups: database rows into refill medication info, a
 * stored smart chart action into a base DTO and four typed DTOs, and an update DTO back onto the
 * stored action. The typed maps pull in the base map's member rules through IncludeBase, so
 * changes to the id and flag rules there reach every typed DTO.
 */
using System.Data;
using AppService.Core.Models.ValvivexAI;
using cyviRix.FrameworkBO.Mappers;
using cyviRix.FrameworkBO.SmartChart.Dtos;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.SmartChart
{
    public class SmartChartMapper : AutoMapper.Profile
    {
        public SmartChartMapper()
        {
            // Each member reads its column by name, so the source row must carry all six columns,
            // including the lowercase "medid"; a missing column makes the DataRow indexer throw.
            CreateMap<DataRow, AIRefillMedInfo>()
                .ForMember(d => d.OriginalSearchName, o => { o.MapFrom(s => s["OriginalSearchName"]); })
                .ForMember(d => d.MatchedName, o => { o.MapFrom(s => s["MatchedName"]); })
                .ForMember(d => d.MedId, o => { o.MapFrom(s => s["medid"]); })
                .ForMember(d => d.MedicationSIGUid, o => { o.MapFrom(s => s["MedicationSIGUid"]); })
                .ForMember(d => d.RelPatientMedicationUid, o => { o.MapFrom(s => s["RelPatientMedicationUid"]); })
                .ForMember(d => d.StopDate, o => { o.MapFrom(s => s["StopDate"]); });

            CreateMap<cyviRix.Prm.BusinessObject.SmartChartAction, SmartChartActionBaseDto>()
                .ForMember(d => d.SmartChartActionId, o => { o.MapFrom(s => s.SmartChartActionUid); })
                .ForMember(d => d.SmartChartActionTypeId, o => { o.MapFrom(s => s.SmartChartActionTypeUid); })
                .ForMember(d => d.Applied, o => o.MapFrom(s => s.Status.HasFlag(SmartChartActionBase.Statuss.Applied)))
                .ForMember(d => d.Changed, o => o.MapFrom(s => s.Status.HasFlag(SmartChartActionBase.Statuss.Changed)))
            ;
            CreateMap<cyviRix.Prm.BusinessObject.SmartChartAction, SmartChartStringDto>()
                .IncludeBase<cyviRix.Prm.BusinessObject.SmartChartAction, SmartChartActionBaseDto>();
            CreateMap<cyviRix.Prm.BusinessObject.SmartChartAction, SmartChartServicePerformedDto>()
                .IncludeBase<cyviRix.Prm.BusinessObject.SmartChartAction, SmartChartActionBaseDto>()
                .ForMember(d => d.Data, o => { o.MapFrom(s => s.Data); })
                ;
            CreateMap<cyviRix.Prm.BusinessObject.SmartChartAction, SmartChartServiceOrderedDto>()
                .IncludeBase<cyviRix.Prm.BusinessObject.SmartChartAction, SmartChartActionBaseDto>()
                .ForMember(d => d.Data, o => { o.MapFrom(s => s.Data); })
                ;
            CreateMap<cyviRix.Prm.BusinessObject.SmartChartAction, SmartChartDiagnosisDto>()
                .IncludeBase<cyviRix.Prm.BusinessObject.SmartChartAction, SmartChartActionBaseDto>()
                .ForMember(d => d.Data, o => { o.MapFrom(s => s.Data); })
                ;
            CreateMap<cyviRix.Prm.BusinessObject.SmartChartAction, SmartChartMedicationsDto>()
                .IncludeBase<cyviRix.Prm.BusinessObject.SmartChartAction, SmartChartActionBaseDto>()
                .ForMember(d => d.Data, o => { o.MapFrom(s => s.Data); })
                ;


            // MemberList.Source makes configuration validation require every update DTO member to
            // be mapped, not every member of the stored action.
            CreateMap<SmartChartActionUpdateDto, cyviRix.Prm.BusinessObject.SmartChartAction>(AutoMapper.MemberList.Source)
                .ForMember(d => d.Data, o => { o.MapFrom(
                    (s, d) => s.Data is string ? (string)s.Data : JsonConvert.SerializeObject(s.Data)
                    ); })
                .ForBusinessObject(true);
        }
    }
}
