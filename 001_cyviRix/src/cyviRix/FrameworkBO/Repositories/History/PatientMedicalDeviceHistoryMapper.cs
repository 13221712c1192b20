/*
 * An AutoMapper profile for device history rows. It renames the entity's Uid keys to the DTO's Id
 * properties. It also turns each nullable date wrapper into a DateTime?, or null when the wrapper
 * has no value.
 */
using System;
using System.Linq.Expressions;
using AutoMapper;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Repositories.History
{
    public class PatientMedicalDeviceHistoryMapper : Profile
    {
        public PatientMedicalDeviceHistoryMapper()
        {
            // Members not listed here, such as DeviceId or Notes, are filled by AutoMapper's
            // same-name matching. Renaming a property on either side therefore silently drops that
            // value.
            CreateMap<PatientMedicalDeviceHistory, PatientMedicalDeviceHistoryDto>()
                .ForMember(x => x.PatientMedicalDeviceId, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryUid))
                .ForMember(x => x.PatientId, o => o.MapFrom(s => s.PatientUid))
                .ForMember(x => x.VisitId, o => o.MapFrom(s => s.VisitUid))
                .ForMember(x => x.GroupingId, o => o.MapFrom(s => s.GroupingUid))
                .ForMember(x => x.MedicalDeviceStatusId, o => o.MapFrom(s => s.MedicalDeviceStatusUid))
                .ForMember(x => x.LastModifiedById, o => o.MapFrom(s => s.LastModifiedByUid))
                .ForMember(x => x.DeviceActiveDate, o => o.MapFrom(s => s.DeviceActiveDate.HasValue ? s.DeviceActiveDate.DateTime : (DateTime?)null))
                .ForMember(x => x.DeviceInactiveDate, o => o.MapFrom(s => s.DeviceInactiveDate.HasValue ? s.DeviceInactiveDate.DateTime : (DateTime?)null))
                .ForMember(x => x.ActiveDate, o => o.MapFrom(s => s.ActiveDate.HasValue ? s.ActiveDate.DateTime : (DateTime?)null))
                .ForMember(x => x.InactiveDate, o => o.MapFrom(s => s.InactiveDate.HasValue ? s.InactiveDate.DateTime : (DateTime?)null));
        }
    }
}
