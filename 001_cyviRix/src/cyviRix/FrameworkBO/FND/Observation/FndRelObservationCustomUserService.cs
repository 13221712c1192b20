/*
 * Looks up the relation records linked to one custom-user observation through the entity factory
 * and returns them as DTOs in a successful command result.
 */
using AppService.Core.Models.FND.Observation;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using Neo;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.FND.Observation
{
    public class FndRelObservationCustomUserService : IFndRelObservationCustomUserService
    {
        public CommandResult<List<FndRelObservationCustomUserDto>> GetList(ObjectContext objectContext, Guid observationCustomUserId)
        {
            List<FndRelObservationCustomUserDto> dtoList = new List<FndRelObservationCustomUserDto>();

            var factory = new RelObservationCustomUserFactory(objectContext);
            // The id fills the {0} placeholder of the condition string.
            var entityList = factory.Find("ObservationCustomUserUid = {0}", observationCustomUserId);
            // When Find returns null, the empty list created above is returned, so callers get a
            // success carrying an empty list, not a failure.
            if (entityList != null)
            {
                dtoList = entityList.Select(x => x.Map<FndRelObservationCustomUserDto>()).ToList();
            }
            return CommandResult.Success(dtoList);
        }

    }
}
