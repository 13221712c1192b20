/*
 * Contract for getting, creating, saving and deleting home dashboard user configurations. Each
 * call takes an ObjectContext and returns the DTO wrapped in a CommandResult. A configuration can
 * be fetched by its own ID or by the combination of user, instance and type.
 */
using AppService.Core.Models.HomeDashboard;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Configuration
{
    /// <summary>
    /// The interface for the home dashboard service to allow for saving and getting different 
    /// HD user configs.
    /// </summary>
    public interface IHomeDashboardUserConfigurationService
    {
        CommandResult<HomeDashboardUserConfigurationDto> Get(ObjectContext objectContext, Guid configId);
        /// <summary>
        /// IsPrimaryControl defaults to true, so a caller that omits it looks up by user, instance
        /// and type with that flag set.
        /// </summary>
        CommandResult<HomeDashboardUserConfigurationDto> Get(ObjectContext objectContext, Guid userId, Guid InstanceId, Guid TypeUId, bool IsPrimaryControl = true);
        CommandResult<HomeDashboardUserConfigurationDto> Save(ObjectContext objectContext, HomeDashboardUserConfigurationDto hdConfig);
        /// <summary>
        /// Delete takes the whole DTO rather than an ID, and still returns a DTO inside its result.
        /// </summary>
        CommandResult<HomeDashboardUserConfigurationDto> Delete(ObjectContext objectContext, HomeDashboardUserConfigurationDto hdConfig);
        CommandResult<HomeDashboardUserConfigurationDto> Create(ObjectContext objectContext, HomeDashboardUserConfigurationDto hdConfig);
    }
}
