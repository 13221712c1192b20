/*
 * Narrows the base search so one fee-schedule data set serves two find tables. Before it calls the
 * base search, it adds an IsAmountAllowed filter to the request, set to "1" for the
 * AmountAllowSchedule behaviour and "0" for FeeSchedule. The caller's searchDto is changed in
 * place.
 */
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.FindControl;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.FindControl {
    public class FcFeeScheduleService : FindControlBaseService {
        /// <summary>
        /// Kept on the instance. For a behaviour id other than the two known ones, the value left
        /// by an earlier search is used, or null if there was none.
        /// </summary>
        private string isAmountAllowed;
        public FcFeeScheduleService(FindControlBaseServiceDependencies dependencies) : base(dependencies) {
        }

        public override CommandResult<FindControlResultDto> Search(ObjectContext objectContext, Guid userId, FindControlSearchDto searchDto) {
            var findControlBehavior = FindControlBehavior;
            if(findControlBehavior.BusinessObject == null) {
                return CommandResult.Failure<FindControlResultDto>($@"Cannot find BusinessObject for find table {findControlBehavior.Name}");
            }
            if (findControlBehavior.Id == "AmountAllowSchedule") {
                isAmountAllowed = "1";
            }
            else if (findControlBehavior.Id == "FeeSchedule") { 
                isAmountAllowed = "0";
            }
            var parametrSearch = new FindControlSearchParameterItemDto() {
                ColumnName = "IsAmountAllowed",
                Value = isAmountAllowed
            };
            // A missing parameter container or list is created so the filter can always be added.
            searchDto.AdditionalSearchParameters = searchDto.AdditionalSearchParameters ?? new FindControlAdditionalSearchParametersDto {Type = 0, AdditionalSearchParameters = new List<FindControlSearchParameterItemDto>()};
            if(searchDto.AdditionalSearchParameters.AdditionalSearchParameters == null) {
                searchDto.AdditionalSearchParameters.AdditionalSearchParameters = new List<FindControlSearchParameterItemDto>() { parametrSearch };
            }
            else {
                // Adds to the caller's list, so the IsAmountAllowed entry stays in searchDto after
                // the call.
                searchDto.AdditionalSearchParameters.AdditionalSearchParameters.Add(parametrSearch);
            }

            return base.Search(objectContext, userId, searchDto);
        }
    }
}
