/*
 * Service counterpart of the UI configuration history repository. Its three history operations add
 * an ObjectContext and an optional user ID. IsHistoryConfig tests a UI configuration UID without a
 * context.
 */
using AppService.Core.Models.Configuration;
using Neo.Core;
using AppService.Frameworks.Validation;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Configuration
{
    /// <summary>
    /// A simple interface for getting the CP versions.
    /// </summary>
    public interface IUIConfigurationHistoryService
    {
        CommandResult<UIConfigurationHistoryDto> GetCurrentUIConfigHistory(ObjectContext objectContext, Guid configId, bool getCurrentMajorVersion, Guid? userId = null);

        /// <summary>
        /// userId defaults to null, so a save may be requested with no user supplied.
        /// </summary>
        CommandResult<UIConfigurationHistoryDto> SaveUIConfigHistory(ObjectContext objectContext, UIConfigurationHistoryDto uiConfigHistoryDto, Guid? userId = null);

        CommandResult<UIConfigurationHistoryDto> DiscardUnpublishedUIConfigHistory(ObjectContext objectContext, Guid configId, Guid? userId = null);

        bool IsHistoryConfig(Guid uiConfigurationUid);
    }
}
