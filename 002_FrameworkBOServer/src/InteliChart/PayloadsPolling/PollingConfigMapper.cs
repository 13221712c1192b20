using AutoMapper;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    /// <summary>
    /// An AutoMapper profile that defines how a ListIcPollingProcessor row becomes an
    /// IcProcessorDto.
    /// </summary>
    public class PollingConfigMapper : Profile
    {
        public PollingConfigMapper()
        {
            // A SendablePayload is a MessageName
            // what the client is requesting
            CreateMap<ListIcPollingProcessor, IcProcessorDto>()
                .ForMember(d => d.SendablePayload, o => o.MapFrom(s => s.SendablePayload))
                .ForMember(d => d.ProcessingOrder, o => o.MapFrom(s => s.ProcessingOrder))
                .ForMember(d => d.WebApiDirectory, o => o.MapFrom(s => s.WebApiDirectory))
                .ForMember(d => d.MessageName, o => o.MapFrom(s => s.MessageName))
                .ForMember(d => d.MessageCategory, o => o.MapFrom(s => "Polling"))
                .ForMember(d => d.IsDeleteOperation, o => o.Ignore())
                .ForMember(d => d.IsSubscribeOperation, o => o.Ignore())
                .ForMember(d => d.IsUnsubscribeOperation, o => o.Ignore());
        }
    }
}
