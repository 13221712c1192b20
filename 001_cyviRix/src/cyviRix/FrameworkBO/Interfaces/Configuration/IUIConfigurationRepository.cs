/*
 * Persistence contract for UI configurations: fetch one or all of a data type, read user and
 * homepage user lists, update person links, and Save or SaveAs.
 */
using AppService.Core.Models.Configuration;
using AppService.Frameworks.Validation;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.Configuration
{
    public interface IUIConfigurationRepository
    {
        CommandResult<UIConfigurationDto> GetConfig(Guid configId);

        /// <summary>
        /// Results are filtered by data type ID rather than returning every configuration.
        /// </summary>
        CommandResult<IList<UIConfigurationDto>> GetAllConfigs(Guid dataTypeId);

        CommandResult<IList<UIConfigurationDto>> GetUserList();

        CommandResult<IList<UIConfigurationDto>> GetHomepageUserList();

        CommandResult<RelPersonUIConfigurationUpdateDto> UpdateUserList(RelPersonUIConfigurationUpdateDto dto);

        CommandResult<UIConfigurationDto> Save(UIConfigurationDto uiConfig);
        CommandResult<UIConfigurationDto> SaveAs(UIConfigurationDto uiConfig);
    }
}
