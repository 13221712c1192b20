/*
 * AutoMapper profile that turns list rows into the processor DTOs. Processor rows copy their
 * fields straight across. Delete rows parse their entity type from a string and get a fixed
 * message category and delete endpoint. Request rows map to the same IcProcessorDto as processors,
 * but with every operation flag and the processing order set to fixed values.
 */
using AutoMapper;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using System;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class PayloadConfigMapper : Profile
    {
        public PayloadConfigMapper()
        {
            #region Processors

            CreateMap<ListIcProcessor, IcProcessorDto>()
                .ForMember(d => d.SendablePayload, o => o.MapFrom(s => s.SendablePayload))
                .ForMember(d => d.ProcessingOrder, o => o.MapFrom(s => s.ProcessingOrder))
                .ForMember(d => d.WebApiDirectory, o => o.MapFrom(s => s.WebApiDirectory))
                .ForMember(d => d.MessageCategory, o => o.MapFrom(s => s.MessageCategory))
                .ForMember(d => d.MessageName, o => o.MapFrom(s => s.MessageName))
                .ForMember(d => d.IsDeleteOperation, o => o.MapFrom(s => s.IsDeleteOperation))
                .ForMember(d => d.IsSubscribeOperation, o => o.MapFrom(s => s.IsSubscribeOperation))
                .ForMember(d => d.IsUnsubscribeOperation, o => o.MapFrom(s => s.IsUnsubscribeOperation));

            #endregion

            #region Deletables

            // Enum.Parse is case-sensitive and throws when the string is null or names no member
            // of DeletableRegistryEntityEnum. That exception surfaces when a row is mapped, not
            // when the profile is built. MessageCategory and DeleteWebApiDirectory ignore the
            // source, so every delete DTO carries the same category and endpoint.
            CreateMap<ListIcDeleteProcessor, IcDeleteProcessorDto>()
                .ForMember(d => d.OriginalMessageName, o => o.MapFrom(s => s.OriginalMessageName))
                .ForMember(d => d.DeletableRegistryEntityType, o => o.MapFrom(s => (DeletableRegistryEntityEnum)Enum.Parse(typeof(DeletableRegistryEntityEnum), s.DeletableRegistryEntityEnumString)))
                .ForMember(d => d.DeleteView, o => o.MapFrom(s => s.DeleteView))
                .ForMember(d => d.MessageCategory, o => o.MapFrom(s => "BootstrapReferenceData"))
                .ForMember(d => d.ProcessingOrder, o => o.MapFrom(s => s.ProcessingOrder))
                .ForMember(d => d.DeleteWebApiDirectory, o => o.MapFrom(s => "api/BootstrapClinicalData/DeleteClinicalData"))
                .ForMember(d => d.TableName, o => o.MapFrom(s => s.TableName));

            #endregion

            #region RequestsDownload

            // Because request rows share the processor DTO, downstream code cannot tell them apart
            // by type. The forced false flags and processing order of 0 are the only differences.
            CreateMap<ListIcRequestProcessor, IcProcessorDto>()
            .ForMember(d => d.SendablePayload, o => o.MapFrom(s => s.SendablePayload))
            .ForMember(d => d.WebApiDirectory, o => o.MapFrom(s => s.WebApiDirectory))
            .ForMember(d => d.MessageCategory, o => o.MapFrom(s => s.MessageCategory))
            .ForMember(d => d.MessageName, o => o.MapFrom(s => s.MessageName))
            .ForMember(d => d.IsDeleteOperation, o => o.MapFrom(s => false))
            .ForMember(d => d.IsSubscribeOperation, o => o.MapFrom(s => false))
            .ForMember(d => d.IsUnsubscribeOperation, o => o.MapFrom(s => false))
            .ForMember(d => d.ProcessingOrder, o => o.MapFrom(s => 0)); 

            #endregion
        }
    }
}
