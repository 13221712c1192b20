/*
 * Converts appointment, person, address and communication preference records into their Connect
 * models through AutoMapper maps, with private helpers for the parts that need logic. The
 * Appointment map takes the patient's Person, which AutoMapper can convert with the Person map
 * registered here. That in turn maps Address1 and the communication preference with the Address
 * and CommunicationPreference maps, so all four maps belong in one configuration. The time zone
 * used for start times is looked up once and kept in a static list shared by every instance.
 */
using AutoMapper;
using cyviRix.FrameworkBO.Services.Connect.Models;
using cyviRix.FrameworkBO.Services.Connect.Providers.VALVIVEX;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Services.Connect
{
    public class AppointmentForConnectMapper : Profile
    {
        /// <summary>
        /// Shared by all instances and filled on the first call to GetTimeZoneFromInTimeZoneAdj,
        /// then reused without refreshing.
        /// </summary>
        static System.Collections.ObjectModel.ReadOnlyCollection<TimeZoneInfo> timeZoneList;

        public AppointmentForConnectMapper()
        {

            // Only the Address1 line goes to Street, so any second address line is not carried
            // over.
            CreateMap<Address, AddressForConnect>()
                .ForMember(d => d.Street, o => o.MapFrom(s => s.Address1))
                .ForMember(d => d.City, o => o.MapFrom(s => s.City))
                .ForMember(d => d.State, o => o.MapFrom(s => s.State))
                .ForMember(d => d.Zip, o => o.MapFrom(s => s.Zip));


            CreateMap<Person, PersonForConnect>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.PersonUid))
                .ForMember(d => d.FirstName, o => o.MapFrom(s => s.FirstName))
                .ForMember(d => d.LastName, o => o.MapFrom(s => s.LastName))
                .ForMember(d => d.FullName, o => o.MapFrom(s => s.FullName))
                .ForMember(d => d.BirthDate, o => o.MapFrom(s => s.Birthdate))
                .ForMember(d => d.Address, o => o.MapFrom(s => s.Address1))
                 .ForMember(d => d.Emails, o => o.MapFrom(s => MapEmailForConnect(s)))
                 .ForMember(d => d.Phones, o => o.MapFrom(s => MapPhoneForConnect(s)))
                 .ForMember(d => d.CommunicationPreference, o => o.MapFrom(s => ValvivexConnectSettingsUtility.GetOrCreateCommunicationPreference(s, true)))
                 .ForMember(d => d.Language, o => o.MapFrom(s => GetLangaugeCode(s.Language)))
                ;

            CreateMap<CommunicationPreference, CommunicationPreferenceForConnect>()
              .ForMember(d => d.Id, o => o.MapFrom(s => s.CommunicationPreferenceUid))
              .ForMember(d => d.IntegrationPartnerId, o => o.MapFrom(s => s.IntegrationPartnerUid))
              .ForMember(d => d.IntegrationPartnerName, o => o.MapFrom(s => s.IntegrationPartner.Name))
              .ForMember(d => d.Email, o => o.MapFrom(s => s.EmailAddress))
              .ForMember(d => d.Sms, o => o.MapFrom(s => s.SmsNumber))
              .ForMember(d => d.Voice, o => o.MapFrom(s => s.VoiceNumber))
           ;


            CreateMap<Appointment, AppointmentForConnect>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.AppointmentUid))
                .ForMember(d => d.IsCanceled, o => o.MapFrom(s => s.AppointmentStatusUid != Guid.Empty ? s.AppointmentStatus.IsCanceledStatus : false))
                .ForMember(d => d.IsConfirmmed, o => o.MapFrom(s => s.CallConfirmStatusUid != Guid.Empty ? s.CallConfirmStatusUid == SystemGuid.IVRCCStatus_Confirmed : false))
                .ForMember(d => d.AppointmentTypeId, o => o.MapFrom(s => s.AppointmentTypeUid))
                .ForMember(d => d.RenderingProviderId, o => o.MapFrom(s => s.RenderingProvider.PersonUid))
                .ForMember(d => d.ServiceSiteId, o => o.MapFrom(s => s.ServiceSiteUid))
                .ForMember(d => d.Person, o => o.MapFrom(s => s.Patient.Person))
                .ForMember(d => d.StartDateTime, o => o.MapFrom(s => GetSiteAppointmentStartDateTime(s)))
                ;



        }

        /// <summary>
        /// Adds a slot only when it is non-null, so an empty string is still sent. When both slots
        /// are null the result is an empty array, not null. Name records which slot the address
        /// came from.
        /// </summary>
        private EmailForConnect[] MapEmailForConnect(Person person)
        {
            List<EmailForConnect> emaillist = new List<EmailForConnect>();

            if (person.Email1 != null)
            {
                emaillist.Add(new EmailForConnect { Name = "Email1", Address = person.Email1 });
            }
            if (person.Email2 != null)
            {
                emaillist.Add(new EmailForConnect { Name = "Email2", Address = person.Email2 });
            }
            return emaillist.ToArray();

        }
        /// <summary>
        /// Checks the slots in order Phone1 to Phone4 and skips a slot when the phone object or its
        /// number is null, so the array holds zero to four entries.
        /// </summary>
        private PhoneForConnect[] MapPhoneForConnect(Person person)
        {
            List<PhoneForConnect> phonelist = new List<PhoneForConnect>();

            if (person.Phone1 != null && person.Phone1.PhoneNumber != null)
            {
                phonelist.Add(new PhoneForConnect { Name = "Phone1", Number = person.Phone1.PhoneNumber, Type = person.Phone1.PhoneType });
            }
            if (person.Phone2 != null && person.Phone2.PhoneNumber != null)
            {
                phonelist.Add(new PhoneForConnect { Name = "Phone2", Number = person.Phone2.PhoneNumber, Type = person.Phone2.PhoneType });
            }
            if (person.Phone3 != null && person.Phone3.PhoneNumber != null)
            {
                phonelist.Add(new PhoneForConnect { Name = "Phone3", Number = person.Phone3.PhoneNumber, Type = person.Phone3.PhoneType });
            }
            if (person.Phone4 != null && person.Phone4.PhoneNumber != null)
            {
                phonelist.Add(new PhoneForConnect { Name = "Phone4", Number = person.Phone4.PhoneNumber, Type = person.Phone4.PhoneType });
            }


            return phonelist.ToArray();

        }

        /// <summary>
        /// Converts the start time only when the calendar has no time zone and a US zone matches
        /// the practice's hour offset. Otherwise the stored value is returned unchanged.
        /// ConvertTime reads the source by its DateTimeKind, treating Unspecified as the machine's
        /// local time.
        /// </summary>
        public static DateTime GetSiteAppointmentStartDateTime(Appointment appointment)
        {
            DateTime startDateTime = appointment.StartDateTime;
            if (string.IsNullOrEmpty(appointment.Calendar.TimeZone))
            {
                // get from practice settings
                int inTimeZoneAdj = PracticeSettings.GetPracticeSettings(appointment.Context, true).InTimeZoneAdj;

                var tz = GetTimeZoneFromInTimeZoneAdj(inTimeZoneAdj);

                if (tz != null)
                {
                    startDateTime = TimeZoneInfo.ConvertTime(appointment.StartDateTime, tz);
                }

            }

            return startDateTime;
        }

        /// <summary>
        /// Compares only whole hours of the base offset, so an offset of -03:30 counts as -3. The
        /// zone must also support daylight saving and have "US" in its display name. For example,
        /// -5 returns the first zone in list order with a base offset of -05:00 that meets both
        /// checks. If no zone matches, the result is null.
        /// </summary>
        public static TimeZoneInfo GetTimeZoneFromInTimeZoneAdj(int inTimeZoneAdj)
        {

            if (timeZoneList == null)
            {
                timeZoneList = TimeZoneUtil.GetSystemTimeZones();
            }

            return timeZoneList.Where(tz => tz.BaseUtcOffset.Hours == inTimeZoneAdj && tz.SupportsDaylightSavingTime && tz.DisplayName.Contains("US")).FirstOrDefault();
        }


        /// <summary>
        /// Falls back in order: a null language gives "en-US", then Code if non-empty, then
        /// ExternalID, and finally "en-US" again.
        /// </summary>
        public string GetLangaugeCode(ListLanguage language)
        {
            if (language == null)
            {
                return "en-US";
            }

            if (!string.IsNullOrEmpty(language.Code))
            {
                return language.Code;
            }

            if (!string.IsNullOrEmpty(language.ExternalID))
            {
                return language.ExternalID;
            }

            return "en-US";
        }
    }
}
