/*
 * Defines the stored fields of a telehealth call participant: the appointment it belongs to, the
 * person invited and their participant type, the room join link, the IsUninvited flag and the last
 * change time. Both the appointment and the person are reached through their key columns.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class AppointmentTelehealthParticipantBase : EntityObject
    {
        public Appointment Appointment { get { return GetRelatedObject<Appointment>("AppointmentUid"); } set { SetRelatedObject("AppointmentUid", value); } }
        public Guid AppointmentTelehealthParticipantUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AppointmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsUninvited { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string JoinRoomURL { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Resolves the participant Person through ParticipantUid; assigning a person writes that
        /// key.
        /// </summary>
        public Person Participant { get { return GetRelatedObject<Person>("ParticipantUid"); } set { SetRelatedObject("ParticipantUid", value); } }
        /// <summary>
        /// Typed with the ParticipantTypes enum from AppService.Core.Models.InviteToCall.
        /// </summary>
        public AppService.Core.Models.InviteToCall.ParticipantTypes ParticipantType { get { return GetValue<AppService.Core.Models.InviteToCall.ParticipantTypes>(); } set { SetValue(value); } }
        public Guid ParticipantUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
    }
}
