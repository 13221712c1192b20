/*
 * A single appointment history query for a patient, with a flag to exclude canceled entries, a
 * time span Guid and status ids.
 */
using AppService.Core.Models.FND.AppointmentHistory;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndAppointmentHistoryService
    {
        CommandResult<AppointmentHistoryDtos> GetAppontmentHistory(ObjectContext context, Guid patientId, bool excludeCanceled, Guid timeSpan, AppointmentStatusIdsDto request);
    }
}
