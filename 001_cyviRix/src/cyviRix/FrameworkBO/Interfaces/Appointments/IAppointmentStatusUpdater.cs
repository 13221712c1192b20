/*
 * Returns the full list of appointment statuses as DTOs, wrapped in a CommandResult, for the given
 * context.
 */
using AppService.Core.Models.Appointments.SubTypes;
using AppService.Frameworks.Validation;
using Neo.Core;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.Appointments
{
    public interface IAppointmentStatusUpdater
    {
        CommandResult<List<AppointmentStatusDto>> GetAll(ObjectContext context);
    }
}
