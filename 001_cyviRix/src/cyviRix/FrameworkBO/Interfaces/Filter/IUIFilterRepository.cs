/*
 * Declares storage for UI filters: read by id, read the default for a filter type and optional
 * subType, and create-or-update.
 */
using AppService.Core.Models.Filter;
using AppService.Frameworks.Validation;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Filter
{
    public interface IUIFilterRepository
    {
        CommandResult<UIFilterDto> GetFilterData(Guid id);

        CommandResult<UIFilterDto> GetDefault(Guid filterTypeId, string subType = "");

        CommandResult<UIFilterDto> CreateOrUpdate(UIFilterDto filterDto);
    }
}
