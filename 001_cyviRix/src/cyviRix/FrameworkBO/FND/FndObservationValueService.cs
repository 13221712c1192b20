/*
 * Loads an observation value by id from the object context and returns it mapped to its DTO, or
 * returns a failure result naming the id when no such object exists.
 */
using AppService.Core.Models.LabResults;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;
using System;

namespace cyviRix.FrameworkBO.FND
{
    public class FndObservationValueService : IFndObservationValueService
    {
        public CommandResult<ObservationValueDto> GetObservationValue(ObjectContext objectContext, Guid observationValueId)
        {
            var observationValue = objectContext.GetObject<ObservationValue>(observationValueId);
            if (observationValue == null)
            {
                return CommandResult.Failure<ObservationValueDto>($"Unable to load ObservationValue with Id = {observationValueId}");
            }
            // Mapping runs only after the null check, so the result never wraps a missing object.
            CommandResult<ObservationValueDto> retValue = observationValue.Map<ObservationValueDto>();
            return retValue;
        }

    }
}
