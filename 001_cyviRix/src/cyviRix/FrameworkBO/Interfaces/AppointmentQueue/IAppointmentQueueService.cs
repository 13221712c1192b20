/*
 * Contract for the appointment queue: reading a capped list of appointments or a single changed
 * one, and updating an appointment's status or room. Each of these four members takes an object
 * context and the current user, and wraps its result in a CommandResult that callers inspect for
 * the outcome.
 */
using AppService.Core.Models.AppointmentQueue;
using AppService.Core.Models.Appointments;
using AppService.Core.Models.HomeDashboard;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.AppointmentQueue
{
    public interface IAppointmentQueueService
    {
        /// <summary>
        /// resultLimit is a plain int, separate from the request DTO, that caps the number of queue
        /// rows requested.
        /// </summary>
        CommandResult<AppointmentQueueDetailListDto> GetAppointments(
            ObjectContext context,
            AppointmentQueueRequestDto request,
            int resultLimit,
            ICurrentUserBase currentUser);

        CommandResult<AppointmentQueueDetailDto> GetAppointment(
            ObjectContext context,
            VisitAppointmentChangedDto request,
            ICurrentUserBase currentUser);

        CommandResult<AppointmentQueueDetailDto> UpdateAppointmentStatus(
            ObjectContext objectContext,
            AppointmentStatusUpdateRequest updateDto,
            ICurrentUserBase currentUser);

        CommandResult<AppointmentQueueDetailDto> UpdateRoom(
            Neo.Core.ObjectContext objectContext,
            AppointmentRoomUpdateRequest updateDto,
            ICurrentUserBase currentUser);

        /// <summary>
        /// Unlike the other members, this returns raw AppointmentQueueDetail entities rather than
        /// DTOs and takes an untyped parameter array.
        /// </summary>
        List<AppointmentQueueDetail> FetchSortedAppointments(ObjectContext context, object[] parameters);
    }
}
