/*
 * Configures AutoMapper to turn a queue detail record into its flat DTO, pulling most values from
 * the linked appointment and its patient through explicit member maps. Two private helpers turn a
 * minimum date into null and build a short time-zone label for the appointment start; the map
 * expressions call them each time a mapping runs.
 */
using AppService.Core.Models.AppointmentQueue;
using AppService.Core.Models.Appointments;
using AppService.Core.Models.Lists;
using AppService.Frameworks.Core.Extensions;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using static cyviRix.Prm.BusinessObject.AppointmentBase;
using AutoMapper;
using System;

namespace cyviRix.FrameworkBO.AppointmentQueue
{
    /// <summary>
    /// AutoMapper picks up the maps that a Profile registers in its constructor, so all of this
    /// class's configuration lives there.
    /// </summary>
    public class AppointmentQueueMapper : Profile
    {
        public AppointmentQueueMapper()
        {
            // Destination members not listed here fall back to AutoMapper's name matching; the
            // three marked Ignore are not set by this map and keep their default value.
            CreateMap<AppointmentQueueDetail, AppointmentQueueDetailDto>()
                .ForMember(d => d.AccountId, o => o.MapFrom(s => s.Appointment.AccountUid.AsNullable()))
                .ForMember(d => d.AppointmentId, o => o.MapFrom(s => s.AppointmentUid))
                .ForMember(d => d.AppointmentReason, o => o.MapFrom(s => s.Appointment.Reason))
                .ForMember(d => d.AppointmentStatus, o => o.MapFrom(s => s.Appointment.AppointmentStatus))
                .ForMember(d => d.AppointmentTime, o => o.MapFrom(s => s.Appointment.StartDateTime))
                .ForMember(d => d.AppointmentType, o => o.MapFrom(s => s.Appointment.AppointmentType))
                .ForMember(d => d.BillingProviderId, o => o.MapFrom(s => s.Appointment.BillingProviderUid.AsNullable()))
                .ForMember(d => d.Calendar, o => o.MapFrom(s => (ListCalendar)s.Appointment.Calendar))
                .ForMember(d => d.CalendarTimeZoneShort, o => o.MapFrom(s => GetShortTimeZoneName(s.Appointment.Calendar, s.Appointment.StartDateTime)))
                .ForMember(d => d.CheckInTime, o => o.MapFrom(s => s.DerivedCheckedInDateTimeNull))
                .ForMember(d => d.CollectionAlerted, o => o.MapFrom(s => s.CollectionAlertedNull))
                .ForMember(d => d.CollectionStatusUid, o => o.MapFrom(s => s.CollectionStatusUid.AsNullable()))
                .ForMember(d => d.DateOfBirth, o => o.MapFrom(s => MinDateToNull(s.DateOfBirth)))
                .ForMember(d => d.DischargeTime, o => o.MapFrom(s => s.DerivedDischargedDateTimeNull))
                .ForMember(d => d.EligibilityNote, o => o.Ignore())
                .ForMember(d => d.EligibilityStatus, o => o.MapFrom(s => s.EligibilityStatusNull))
                .ForMember(d => d.ExternalId, o => o.MapFrom(s => s.Appointment.Patient.ExternalID))
                .ForMember(d => d.FinancialCenterId, o => o.MapFrom(s => s.Appointment.FinancialCenterUid.AsNullable()))
                .ForMember(d => d.LanguageId, o => o.MapFrom(s => s.LanguageUid))
                .ForMember(d => d.LanguageName, o => o.MapFrom(s => s.LanguageName))
                .ForMember(d => d.MRN, o => o.MapFrom(s => s.Appointment.Patient.MedicalRecordNumber))
                .ForMember(d => d.PatientId, o => o.MapFrom(s => s.PatientUid.AsNullable()))
                .ForMember(d => d.RenderingProviderId, o => o.MapFrom(s => s.Appointment.ProviderUid.AsNullable()))
                .ForMember(d => d.Room, o => o.MapFrom(s => s.Appointment.Room))
                .ForMember(d => d.ServiceSiteId, o => o.MapFrom(s => s.Appointment.ServiceSiteUid.AsNullable()))
                .ForMember(d => d.ScheduleType, o => o.MapFrom(s => Enum.GetName(typeof(ScheduleTypes), s.Appointment.ScheduleType)))
                .ForMember(d => d.UnsubmittedChargeCapture, o => o.Ignore())
                .ForMember(d => d.VisitId, o => o.MapFrom(s => s.VisitUid))
                .ForMember(d => d.VisitNoteSummaries, o => o.Ignore())
                ;
        }

        /// <summary>
        /// Treats DateTime.MinValue as "no date": an unset birth date stored as MinValue maps to
        /// null, and any other value passes through unchanged.
        /// </summary>
        private DateTime? MinDateToNull(DateTime test)
        {
            if (test == DateTime.MinValue)
            {
                return null;
            }
            else
            {
                return test;
            }
        }

        /// <summary>
        /// Reads the calendar's TimeZone directly, so the calendar must not be null, then lets
        /// TimeZoneUtil render it for the given moment.
        /// </summary>
        private string GetShortTimeZoneName(ICalendar calendar, DateTime dateTime)
        {
            var timeZoneByAbbreviatedName = calendar.TimeZone;
            return TimeZoneUtil.GetShortTimeZoneName(timeZoneByAbbreviatedName, dateTime);
        }        
    }
}
