/*
 * One list query of relation DTOs for a custom observation user id, wrapped in a CommandResult.
 */
using AppService.Core.Models.FND.Observation;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndRelObservationCustomUserService
    {
        CommandResult<List<FndRelObservationCustomUserDto>> GetList(ObjectContext objectContext, Guid observationCustomUserId);
    }
}
