/*
 * Persistence operations for user tile configurations keyed by Guid: saving raw JObject data, and
 * reading one record or lists by UI or group UI configuration. No method here takes an
 * ObjectContext or a user Guid.
 */
using AppService.Core.Models.Configuration;
using AppService.Frameworks.Validation;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.Configuration
{
    public interface IUserTileConfigurationRepository
    {
        CommandResult<JObject> Save(JObject uiConfig, Guid tileConfigurationUid);
        CommandResult<UserTileConfigurationDto> GetUserTileConfiguration(Guid tileConfigurationUid);
        CommandResult<IEnumerable<UserTileConfigurationDto>> GetUserTileConfigurationListForUiConfiguration(Guid uiConfigurationUid);
        CommandResult<IEnumerable<UserTileConfigurationDto>> GetUserTileConfigurationListForGroupUiConfiguration(Guid groupUiConfigurationUid);
        /// <summary>
        /// Takes no arguments, so the signature carries nothing that limits which overrides are
        /// reset.
        /// </summary>
        CommandResult<bool> ResetUserTileConfigurationOverrides();
    }
}
