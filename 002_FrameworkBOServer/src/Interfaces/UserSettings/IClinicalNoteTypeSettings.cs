/*
 * One call that returns the clinical note type settings of the user whose Guid is passed.
 */
using AppService.Core.Models.Users.Settings;
using cyviRix.FrameworkBO.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Server.UserSettings;

namespace FrameworkBO.Server.Interfaces.UserSettings
{
    public interface IClinicalNoteTypeSettings
    {
        IEnumerable<CurrentUserSettingsDto.UserSettingsClinicalNoteTypeDto> GetUserSettings(Guid currentUserUid);
    }
}
