using AppService.Core.Models.Appointments.SubTypes;
using AppService.Frameworks.Validation;
using Neo.Core;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.Appointments
{
    public interface IAppointmentStatusService
    {
        /// <summary>
        /// Returns the active appointment statuses, by display order and name.
        /// </summary>
        CommandResult<List<AppointmentStatusDto>> GetAll(ObjectContext context);
    }
}
