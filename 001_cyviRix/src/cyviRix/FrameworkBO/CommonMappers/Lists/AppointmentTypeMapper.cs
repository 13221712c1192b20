/*
 * AutoMapper profile mapping ListAppointmentType records to AppointmentTypeDto, renaming the id
 * and external id members.
 */
namespace cyviRix.FrameworkBO.CommonMappers.Lists
{
    using AppService.Core.Models.Lists;
    using AppService.Core.Utilities;
    using AutoMapper;
    using cyviRix.Prm.BusinessObject;

    public class AppointmentTypeMapper : Profile
    {
        public AppointmentTypeMapper()
        {
            // Color goes through HexToRGBAString rather than the integer conversion used for
            // appointment statuses, and the cancelation procedure is explicitly cast to
            // ListProcedure.
            CreateMap<ListAppointmentType, AppointmentTypeDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.AppointmentTypeUid))
                .ForMember(d => d.ChargeCancelationProcedure, o => o.MapFrom(s => (ListProcedure)s.ChargeCancelationProcedure))
                .ForMember(d => d.Color, o => o.MapFrom(s => CustomColorConverter.HexToRGBAString(s.Color)))
                .ForMember(d => d.ExternalId, o => o.MapFrom(s => s.ExternalID))
            ;
        }
    }
}
