/*
 * One call that returns user settings for a set of setting ids in a CommandResult; ignoreCache and
 * loginInitialLoad both default to false.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.Users.Settings;
using AppService.Core.Services.Users;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.UserSettings.Specific;

namespace FrameworkBO.Server.Interfaces.UserSettings
{
    public interface ISpecificSettingService
    {
        CommandResult<CurrentUserSettingsDto.UserSettingsDto> GetSettings(IEnumerable<Guid> settingIds, bool ignoreCache = false, bool loginInitialLoad = false);
    }
}
