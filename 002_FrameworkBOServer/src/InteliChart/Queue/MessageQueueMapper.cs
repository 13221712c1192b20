/*
 * AutoMapper profile that converts a stored IcMessageQueue row into SaveChartUpdateActionDetails.
 * EntityType becomes UpdateType, the IsAccepted flag becomes a chart update action, and the
 * DiagnosticDetails JSON text is deserialized into an object.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.InteliChart.Models;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Queue;

public class MessageQueueMapper : Profile
{
    public MessageQueueMapper()
    {
        CreateMap<IcMessageQueue, SaveChartUpdateActionDetails>()
            .ForMember(d => d.UpdateType, o => o.MapFrom(s => s.EntityType))
            .ForMember(d => d.Action, o => o.MapFrom(s => ConvertAction(s.IsAccepted)))
            .ForMember(d => d.EntityId, o => o.MapFrom(s => s.EntityId))
            .ForMember(d => d.DiagnosticDetails, o => o.MapFrom(s => DeserializeDetails(s.DiagnosticDetails)))
            .ForMember(d => d.IcMessageQueueUid, o => o.MapFrom(s => s.IcMessageQueueUid));
    }
    private ChartUpdateAction ConvertAction(bool value)
    {
        // True maps to Update and false maps to Remove.
        return value ? ChartUpdateAction.Update : ChartUpdateAction.Remove;
    }

    private DiagnosticDetails DeserializeDetails(string details)
    {
        // The stored text must be JSON that fits DiagnosticDetails; malformed JSON makes
        // JsonConvert throw while mapping.
        return JsonConvert.DeserializeObject<DiagnosticDetails>(details);
    }
}
