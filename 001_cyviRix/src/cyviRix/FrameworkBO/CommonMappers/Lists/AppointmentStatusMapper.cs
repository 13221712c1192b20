/*
 * AutoMapper profile that turns ListAppointmentStatus records into AppointmentStatusDto objects.
 * It renames the id, name, external id and cancelation-fee members and converts the stored integer
 * color to an RGBA string.
 */
namespace cyviRix.FrameworkBO.CommonMappers.Lists
{
    using AppService.Core.Models.Appointments.SubTypes;
    using AppService.Core.Utilities;
    using AutoMapper;
    using cyviRix.Prm.BusinessObject;

    public class AppointmentStatusMapper : Profile
    {
        public AppointmentStatusMapper()
        {
            // Members not configured here map by matching names.
            CreateMap<ListAppointmentStatus, AppointmentStatusDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.AppointmentStatusUid))
                .ForMember(d => d.Color, o => o.MapFrom(s => CustomColorConverter.ConvertFromIntegerToRGBAString(s.Color)))
                .ForMember(d => d.Description, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.ExternalId, o => o.MapFrom(s => s.ExternalID))
                .ForMember(d => d.GeneratesChargeCancelationFee, o => o.MapFrom(s => s.ChargeCancelationFee))
            ;
        }
    }
}
