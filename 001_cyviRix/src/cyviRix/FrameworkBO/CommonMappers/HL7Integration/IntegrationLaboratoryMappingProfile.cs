/*
 * Declares AutoMapper conversions between ListLaboratory objects and InterfaceLaboratoryDto, one
 * map per direction, which are used once this Profile is added to the mapper configuration. The
 * maps are independent, so a member added to either type only changes the direction in which it is
 * the destination.
 */
using AppService.Core.Models.HL7.Tool;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.HL7Integration
{
  public class IntegrationLaboratoryMappingProfile : Profile
  {
    public IntegrationLaboratoryMappingProfile()
    {
      // AutoMapper fills every DTO member by matching source member names, including its
      // flattening of nested names, with no overrides.
      CreateMap<ListLaboratory, InterfaceLaboratoryDto>();

      // Each ignored member, from Row and the key lists to the laboratory, report and
      // specimen-label members, is skipped. Mapping into an existing ListLaboratory therefore
      // leaves these members unchanged, and configuration validation does not report them as
      // unmapped.
      CreateMap<InterfaceLaboratoryDto, ListLaboratory>()
        .ForMember(dest => dest.Row, opt => opt.Ignore())
        .ForMember(dest => dest.PrimaryKeyValues, opt => opt.Ignore())
        .ForMember(dest => dest.PrimaryKeyColumns, opt => opt.Ignore())
        .ForMember(dest => dest.Laboratory, opt => opt.Ignore())
        .ForMember(dest => dest.LaboratoryPreferred, opt => opt.Ignore())
        .ForMember(dest => dest.Report, opt => opt.Ignore())
        .ForMember(dest => dest.ReportPreferred, opt => opt.Ignore())
        .ForMember(dest => dest.SpecimenLabel, opt => opt.Ignore())
        .ForMember(dest => dest.SpecimenLabelPreferred, opt => opt.Ignore())
        .ForMember(dest => dest.AccessionTrackingLaboratory, opt => opt.Ignore())
        .ForMember(dest => dest.LaboratoryLocationLaboratory, opt => opt.Ignore())
        .ForMember(dest => dest.ListLaboratoryOrderLaboratory, opt => opt.Ignore())
        .ForMember(dest => dest.ObservationOrderLaboratory, opt => opt.Ignore())
        .ForMember(dest => dest.ObservationValueLaboratory, opt => opt.Ignore())
        .ForMember(dest => dest.RelObservationItemLaboratoryLaboratory, opt => opt.Ignore())
        .ForMember(dest => dest.RelObservationViewOptionLaboratoryLaboratory, opt => opt.Ignore())
        .ForMember(dest => dest.RelServiceSiteLaboratoryLaboratory, opt => opt.Ignore())
        .DisableCtorValidation();
    }
  }
}
