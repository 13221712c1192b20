/*
 * Mirrors IUIFilterRepository but adds an ObjectContext and a user id to each call. subType stays
 * optional on GetDefault.
 */
using AppService.Core.Models.Filter;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Filter
{
    public interface IUIFilterService
    {
        CommandResult<UIFilterDto> GetFilterData(ObjectContext oc, Guid filterId, Guid userId);

        CommandResult<UIFilterDto> GetDefault(ObjectContext oc, Guid filterTypeId, Guid userId, string subType = "");

        CommandResult<UIFilterDto> CreateOrUpdate(ObjectContext oc, UIFilterDto filterDto, Guid userId);
    }
}
