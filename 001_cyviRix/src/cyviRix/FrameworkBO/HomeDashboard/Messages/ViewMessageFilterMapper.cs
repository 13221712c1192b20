/*
 * Defines an AutoMapper profile that copies ViewMessageFilter rows into MessageDto objects. Most
 * members copy one source property directly, sometimes under a different name. The overdue flag,
 * urgency color, status and birth date come from private static helpers, and each helper reads
 * only the source row.
 */
using AppService.Core.Models.Messages;
using AppService.Core.Utilities;
using AppService.Frameworks.Core.Extensions;
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.HomeDashboard.Messages
{
    public class ViewMessageFilterMapper : Profile
    {
        public ViewMessageFilterMapper()
        {
            // Every member names its source explicitly, even where the names already match.
            // EDDResultStatus is ignored, so the map leaves it untouched.
            CreateMap<ViewMessageFilter, MessageDto>()
                   .ForMember(d => d.Id, o => o.MapFrom(s => s.MessageUid))
                   .ForMember(d => d.TypeId, o => o.MapFrom(s => s.MessageTypeUid))
                   .ForMember(d => d.Type, o => o.MapFrom(s => s.MessageType))
                   .ForMember(d => d.SubTypeId, o => o.MapFrom(s => s.MessageSubTypeUid))
                   .ForMember(d => d.SubType, o => o.MapFrom(s => s.MessageSubType))
                   .ForMember(d => d.Header, o => o.MapFrom(s => s.Header))
                   .ForMember(d => d.PatientName, o => o.MapFrom(s => s.Patient))
                   .ForMember(d => d.CreatedDateTime, o => o.MapFrom(s => s.CreatedDateTime))
                   .ForMember(d => d.DueDate, o => o.MapFrom((s, m) =>
                   {
                       // The due date is null when no completion date is set; otherwise it carries
                       // that date.
                       if (s.DateToBeCompleted.HasValue)
                           return s.DateToBeCompleted.Value;

                       return default(System.DateTime?);

                   }))
                   .ForMember(d => d.IsOverDue, o => o.MapFrom(s => GetIsOverDue(s)))
                   .ForMember(d => d.IsCompleted, o => o.MapFrom(s => s.IsCompleted))
                   .ForMember(d => d.UrgencyId, o => o.MapFrom(s => s.MessageUrgencyUid))
                   .ForMember(d => d.Urgency, o => o.MapFrom(s => s.MessageUrgency))
                   .ForMember(d => d.UrgencyColor, o => o.MapFrom(s => GetUrgencyColor(s)))
                   .ForMember(d => d.Status, o => o.MapFrom(s => GetMessageStatus(s)))
                   .ForMember(d => d.LastReadByUid, o => o.MapFrom(s => s.LastReadByUid.AsNullable()))
                   .ForMember(d => d.PatientGenderANSICode, o => o.MapFrom(s => s.PatientGenderANSICode))
                   .ForMember(d => d.PatientBirthDate, o => o.MapFrom(s => GetPatientBirthdate(s)))
                   .ForMember(d => d.PatientId, o => o.MapFrom(s => s.PersonUid.AsNullable()))
                   .ForMember(d => d.IsStrikeOut, o => o.MapFrom(s => s.Strikeout))
                   .ForMember(d => d.MRN, o => o.MapFrom(s => s.MedicalRecordNumber))
                   .ForMember(d => d.EDDResultStatus, o => o.Ignore())
                   .ForMember(d => d.Result, o => o.MapFrom(s => s.Result));
        }

        #region Private Methods

        /// <summary>
        /// A message is overdue only when its completion date is strictly before today's local
        /// date. A date equal to today is not overdue, and a missing date is never overdue.
        /// </summary>
        private static bool GetIsOverDue(ViewMessageFilter source)
        {
            var isOverDue = false;

            if (source.DateToBeCompleted.HasValue
                && source.DateToBeCompleted.CompareTo((NeoDate)System.DateTime.Now.Date) < 0)
            {
                isOverDue = true;
            }

            return isOverDue;
        }

        /// <summary>
        /// A stored urgency color integer is used when present; otherwise a fixed default integer
        /// is used. Either value is then converted to an RGBA string.
        /// </summary>
        private static string GetUrgencyColor(ViewMessageFilter source)
            => CustomColorConverter.ConvertFromIntegerToRGBAString(source.MessageUrgencyColorNull ?? -16721664);

        private static MessageStatus GetMessageStatus(ViewMessageFilter source)
        {
            // Status is Completed only when a completion date exists and the completing user id is
            // not empty. If either is missing, the status is NotCompleted, independent of the
            // separately mapped IsCompleted flag.
            if (source.DateCompletedNull != null && source.CompletedByUid != System.Guid.Empty)
                return MessageStatus.Completed;

            return MessageStatus.NotCompleted;
        }

        private static System.DateTime? GetPatientBirthdate(ViewMessageFilter source) => source.Birthdate;

        #endregion
    }
}
