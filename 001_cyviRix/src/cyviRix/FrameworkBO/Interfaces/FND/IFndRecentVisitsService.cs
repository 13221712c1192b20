/*
 * One recent visits query for a patient and visit, taking an int limit and an optional time span
 * Guid that defaults to null.
 */
using AppService.Core.Models.FND.RecentVisits;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndRecentVisitsService
    {
        CommandResult<RecentVisitsDto> GetRecentVisits(ObjectContext context, Guid patientId, Guid visitId, int limit, Guid? timeSpan = null);
    }
}
