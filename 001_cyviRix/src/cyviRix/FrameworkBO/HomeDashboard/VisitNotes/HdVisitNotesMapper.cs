/*
 * Maps ViewVisitFilter rows into the home dashboard's visit note DTOs through AutoMapper. One map
 * copies the patient fields into PatientIdentifierDto. A second map builds VisitNoteDto, turning
 * ids into strings, turning empty values into "", and working out a display status with
 * GetVisitStatus.
 */
using System;
using AppService.Core.Models.Appointments;
using AppService.Core.Models.Visits;
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.AppointmentBase;
using Neo.Core;

namespace cyviRix.FrameworkBO.HomeDashboard.VisitNotes
{
    public class HdVisitNotesMapper : Profile
    {
        /// <summary>
        /// HomeDashboard - Client - mapper
        /// AutoMapper class to represent the ViewVisitFilter property names in the VisitNoteDto
        /// </summary>
        public HdVisitNotesMapper()
        {
            // Only patient id, name, birth date and MRN are copied; insurance, interpreter,
            // language, phone and translator members are ignored, so this map leaves them at their
            // defaults.
            CreateMap<ViewVisitFilter, PatientIdentifierDto>()
                .ForMember(d => d.PatientId, opts => opts.MapFrom(s => s.PatientUid))
                .ForMember(d => d.PatientName, opts => opts.MapFrom(s => s.FullName))
                .ForMember(d => d.DateOfBirth, opts => opts.MapFrom(s => s.Birthdate))
                .ForMember(d => d.InsuranceCarrierName, opts => opts.Ignore())
                .ForMember(d => d.InterpreterRequired, opts => opts.Ignore())
                .ForMember(d => d.LanguageName, opts => opts.Ignore())
                .ForMember(d => d.PhoneNumber, opts => opts.Ignore())
                .ForMember(d => d.MRN, opts => opts.MapFrom(s => s.MedicalRecordNumber))
                .ForMember(d => d.TranslatorRequired, opts => opts.Ignore());

            // Every Uid-to-Id member goes through ToString, so the DTO carries ids as strings; an
            // empty Guid becomes the all-zero Guid text rather than null.
            CreateMap<ViewVisitFilter, VisitNoteDto>()
                .ForMember(d => d.AppointmentId, opts => opts.MapFrom(s => s.AppointmentUid.ToString()))
                .ForMember(d => d.AppointmentReason, opts => opts.MapFrom(s => string.IsNullOrEmpty(s.Reason) ? "" : s.Reason))
                .ForMember(d => d.AppointmentScheduleType, opts => opts.MapFrom(s => s.ScheduleTypeNull.HasValue ? Enum.GetName(typeof(ScheduleTypes), s.ScheduleType) : null))
                .ForMember(d => d.AppointmentStatusId, opts => opts.MapFrom(s => s.AppointmentStatusUid.ToString()))
                .ForMember(d => d.AppointmentTypeId, opts => opts.MapFrom(s => s.AppointmentTypeUid.ToString()))
                .ForMember(d => d.ClinicalNoteType, opts => opts.MapFrom(s => s.ClinicalNoteTypeUid == Guid.Empty ? "" : s.ClinicalNoteType))
                .ForMember(d => d.ClinicalNoteTypeId, opts => opts.MapFrom(s => s.ClinicalNoteTypeUid.ToString()))
                .ForMember(d => d.LastModifiedByName, opts => opts.MapFrom(s => s.LastModifiedBy))
                .ForMember(d => d.PatientInfoDto, opts => opts.MapFrom(s => s))
                .ForMember(d => d.ProviderId, opts => opts.MapFrom(s => s.ProviderUid.ToString()))
                .ForMember(d => d.ProviderName, opts => opts.MapFrom(s => s.Provider))
                .ForMember(d => d.ServiceSiteId, opts => opts.MapFrom(s => s.ServiceSiteUid.ToString()))
                .ForMember(d => d.ServiceSiteName, opts => opts.MapFrom(s => s.ServiceSite))
                .ForMember(d => d.VisitId, opts => opts.MapFrom(s => s.VisitUid.ToString()))
                .ForMember(d => d.VisitStatus, opts => opts.MapFrom(s => GetVisitStatus(s)));
        }
        /// <summary>
        /// Visit status from the ViewVisitFilter table
        /// </summary>
        private static string GetVisitStatus(ViewVisitFilter vFilter)
        {
            // Lower-casing the type name makes the match case-insensitive; for example "STANDARD"
            // with IsCompleted false gives "Incomplete".
            switch (vFilter.VisitTypeName.ToLower())
            {
                case "standard":
                    if (!vFilter.IsCompleted)
                    {
                        return "Incomplete";
                    }
                    else
                    {
                        return "Complete";
                    }
                // "Strike Out" in any casing is shown as "Struck Out".
                case "strike out":
                    return "Struck Out";
                default:
                    // Any other visit type name is passed through as stored, with its original
                    // casing.
                    return vFilter.VisitTypeName;
            }
        }
    }
}
