/*
 * Registers AutoMapper conversions in both directions between HL7PartnerMessage objects and
 * ToolHL7PartnerMessageDto once this Profile is added to the mapper configuration. The two maps
 * are configured separately, and only the DTO-to-object direction overrides any members.
 */
using AppService.Core.Models.HL7;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.HL7Integration
{
  public class HL7PartnerMessageMappingProfile : Profile
  {
    public HL7PartnerMessageMappingProfile()
    {
      CreateMap<HL7PartnerMessage, ToolHL7PartnerMessageDto>();
      // Ignored members are never read from the DTO, so mapping onto an existing HL7PartnerMessage
      // keeps its Row, key and related-object values. DisableCtorValidation stops configuration
      // validation from checking the destination constructor against DTO members.
      CreateMap<ToolHL7PartnerMessageDto, HL7PartnerMessage>()
        .ForMember(dest => dest.Row, opt => opt.Ignore())
        .ForMember(dest => dest.PrimaryKeyValues, opt => opt.Ignore())
        .ForMember(dest => dest.PrimaryKeyColumns, opt => opt.Ignore())
        .ForMember(dest => dest.ElementStartPosNull, opt => opt.Ignore())
        .ForMember(dest => dest.HL7Partner, opt => opt.Ignore())
        .ForMember(dest => dest.HL7PartnerPreferred, opt => opt.Ignore())
        .ForMember(dest => dest.HL7ActionTypeObjectHL7PartnerMessage, opt => opt.Ignore())
        .ForMember(dest => dest.HL7MessageHL7PartnerMessage, opt => opt.Ignore())
        .ForMember(dest => dest.InterfaceMessageStructureHL7PartnerMessage, opt => opt.Ignore())
        .ForMember(dest => dest.MessageBackfillQueueHL7PartnerMessage, opt => opt.Ignore())
        .ForMember(dest => dest.RelDpnGroupOrderActionHL7PartnerMessage, opt => opt.Ignore())
        .DisableCtorValidation();   
    }
  }
}
