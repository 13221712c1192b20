/*
 * Narrows searches to the clearing-house kinds that match the list being shown, then runs the
 * normal base search. It ensures the additional-parameter container and its list both exist, so a
 * DTO arriving with either one null can still be extended. The behavior Id picks which
 * ClearingHouseType filters are appended: one value for the enrollment and demographics lists, two
 * for the claim list. Any other Id adds nothing. The caller's searchDto is modified in place, so
 * reusing the same DTO for a second call appends the filters again.
 */
using System;
using System.Collections.Generic;

using AppService.Core.Models;
using AppService.Frameworks.Core.Extensions;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;

using FrameworkBO.Server.Interfaces.FindControl;

using cyviRix.Prm.BusinessObject;

using Neo.Core;

namespace FrameworkBO.Server.FindControl
{
    public class FcClaimClearingHouseService : FindControlBaseService
    {
        public FcClaimClearingHouseService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }

        public override CommandResult<FindControlResultDto> Search(ObjectContext objectContext, Guid userId, FindControlSearchDto searchDto)
        {
            ListFindControlBehavior findControlBehavior = FindControlBehavior;

            // A new container defaults to the ToSearch type; an existing container keeps its type.
            searchDto.AdditionalSearchParameters = searchDto.AdditionalSearchParameters ?? new FindControlAdditionalSearchParametersDto
            {
                Type = FindControlAdditionalSearchParametersType.ToSearch,
                AdditionalSearchParameters = new List<FindControlSearchParameterItemDto>()
            };

            // A container can arrive with a null list even when the container itself exists, so
            // the list is ensured separately.
            searchDto.AdditionalSearchParameters.AdditionalSearchParameters = searchDto.AdditionalSearchParameters.AdditionalSearchParameters ?? new List<FindControlSearchParameterItemDto>();
            // Ids not listed here fall through with no extra filter, and the search runs
            // unchanged.
            switch (findControlBehavior.Id)
            {
                case "ListEnrollmentClearingHouse":
                    // The enum is sent as its integer text, the form expected in the string Value
                    // field.
                    searchDto.AdditionalSearchParameters.AdditionalSearchParameters.Add(new FindControlSearchParameterItemDto
                    {
                        ColumnName = "ClearingHouseType",
                        Value = ((int)ClearingHouseType.EnrollmentClearingHouse).ToString()
                    });
                    break;
                case "ListDemographicsClearingHouse":
                    searchDto.AdditionalSearchParameters.AdditionalSearchParameters.Add(new FindControlSearchParameterItemDto
                    {
                        ColumnName = "ClearingHouseType",
                        Value = ((int)ClearingHouseType.DemographicsClearingHouse).ToString()
                    });
                    break;
                case "ListClaimClearingHouse":
                    // Two entries on the same column are added so both the professional and the
                    // institutional clearing-house kinds are searched for this list.
                    searchDto.AdditionalSearchParameters.AdditionalSearchParameters.AddRange(new List<FindControlSearchParameterItemDto>
                    {
                        new FindControlSearchParameterItemDto
                        {
                            ColumnName = "ClearingHouseType",
                            Value = ((int)ClearingHouseType.ProfessionalClearingHouse).ToString()
                        },
                        new FindControlSearchParameterItemDto
                        {
                            ColumnName = "ClearingHouseType",
                            Value = ((int)ClearingHouseType.InstitutionalClearingHouse).ToString()
                        }
                    });
                    break;
            }

            // All real searching happens in the base class using the extended parameters.
            return base.Search(objectContext, userId, searchDto);
        }
    }
}
