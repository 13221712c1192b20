/*
 * One call that returns the Fnd configuration settings for the given current user's Guid.
 */
using AppService.Core.Models.Users.Settings;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Server.UserSettings;

namespace FrameworkBO.Server.Interfaces.UserSettings
{
    public interface IFndConfigurationSettings
    {
        IEnumerable<CurrentUserSettingsDto.UserSettingsFndConfigurationDto> GetUserSettings(Guid currentUserUid);
    }
}
