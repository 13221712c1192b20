/*
 * One list query of custom observation DTOs for a user, wrapped in a CommandResult.
 */
using AppService.Core.Models.FND.Observation;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndObservationCustomUserService
    {
        CommandResult<List<FndObservationCustomUserDto>> GetList(ObjectContext objectContext, Guid currentUserId);
    }
}
