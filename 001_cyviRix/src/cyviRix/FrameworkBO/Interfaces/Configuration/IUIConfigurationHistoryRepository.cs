/*
 * Persistence contract for UI configuration history with three operations: get the current entry
 * for a configuration, save an entry, and discard an unpublished one. Each result is wrapped in a
 * CommandResult.
 */
using AppService.Core.Models.Configuration;
using AppService.Frameworks.Validation;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Configuration
{
    /// <summary>
    /// A simple interface for getting the CP versions.
    /// </summary>
    public interface IUIConfigurationHistoryRepository
    {
        CommandResult<UIConfigurationHistoryDto> GetCurrentUIConfigHistory(Guid configId, bool getCurrentMajorVersion);

        CommandResult<UIConfigurationHistoryDto> SaveUIConfigHistory(UIConfigurationHistoryDto uiConfigHistoryDto);

        CommandResult<UIConfigurationHistoryDto> DiscardUnpublishedUIConfigHistory(Guid configId);
    }
}
