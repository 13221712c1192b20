/*
 * Declares building a settings DTO and a clinical note type list from an ICurrentUserBase, plus
 * two bool cache checks: one per client and one per user Guid.
 */
using System;
using Neo.Core;
using System.Collections.Generic;
using AppService.Core.Models.Users.Settings;
using cyviRix.Prm.BusinessObject.Interfaces;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface ICurrentUserMappingService
    {
        IEnumerable<CurrentUserSettingsDto.UserSettingsClinicalNoteTypeDto> GetClinicalNoteTypes(ICurrentUserBase user);
        bool GetIsCacheClient(ObjectContext oc);
        bool GetIsCacheUser(ObjectContext oc, Guid userUid);
        CurrentUserSettingsDto GetUserSettings(ObjectContext oc, ICurrentUserBase user);
    }
}
