/*
 * Records a user entering and leaving an appointment. Entry takes the appointment and user ids,
 * while exit is keyed only by the history record's own id.
 */
using cyviRix.FrameworkBO.Appointments;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Appointments
{
    public interface IAppointmentUserHistoryService
    {
        AppointmentUserHistoryResponse LogUserEntry(ObjectContext objectContext, Guid appointmentUid, Guid userUid);

        AppointmentUserHistoryResponse LogUserExit(ObjectContext objectContext, Guid relAppointmentUserHistoryUid);
    }
}
