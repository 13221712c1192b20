/*
 * Reads active custom-user observation records from the object context, optionally narrowed to one
 * provider, and returns them mapped to DTOs in a successful command result. A dynamic qualifier
 * collects the filter conditions, a fetch specification pairs it with the entity map, and each
 * fetched entity is mapped to a DTO.
 */
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces.FND;
using Neo;
using AppService.Frameworks.Validation;
using AppService.Core.Models.FND.Observation;
using AppService.Frameworks.Core.Extensions;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace cyviRix.FrameworkBO.FND.Observation
{
    public class FndObservationCustomUserService : IFndObservationCustomUserService
    {
        public CommandResult<List<FndObservationCustomUserDto>> GetList(ObjectContext objectContext, Guid currentUserId)
        {
            List<FndObservationCustomUserDto> dtoList = new List<FndObservationCustomUserDto>();
            FluentDynamicQualifier qualifier = new FluentDynamicQualifier();
            qualifier.AppendCondition("Inactive", false);


            // An empty Guid skips the provider filter, so the result then holds every record whose
            // Inactive flag is false, across all providers.
            if (currentUserId != Guid.Empty)
            {
                qualifier.AppendCondition("ProviderUid", currentUserId);
            }

            FetchSpecification spec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListObservationCustomUser), true)) { Qualifier = qualifier.Qualifier };
            var entityList = objectContext.GetObjects<ListObservationCustomUser>(spec);

            dtoList = entityList.Select(x => x.Map<FndObservationCustomUserDto>()).ToList();
            return CommandResult.Success(dtoList);
        }

    }
}
