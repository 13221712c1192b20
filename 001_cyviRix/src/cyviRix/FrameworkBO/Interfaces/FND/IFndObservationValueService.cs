/*
 * One lookup of an observation value DTO by its Guid.
 */
using AppService.Core.Models.LabResults;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndObservationValueService
    {
        CommandResult<ObservationValueDto> GetObservationValue(ObjectContext objectContext, Guid observationValueId);
    }
}
