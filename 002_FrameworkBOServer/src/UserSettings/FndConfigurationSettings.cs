/*
 * Builds a user's fnd configuration entries from the XML items stored under "fndconfigurations" in
 * the user-settings repository. Only items with a non-empty Uid are kept. The rest are sorted by
 * display order, then by name.
 */
using AppService.Core.Models.Users.Settings;
using FrameworkBO.Server.Interfaces.UserSettings;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Server.UserSettings
{
    public class FndConfigurationSettings : IFndConfigurationSettings
    {
        private readonly IPrmCurrentUserSettingsRepository _userSettingsRepository;

        public FndConfigurationSettings(IPrmCurrentUserSettingsRepository userSettingsRepository)
        {
            _userSettingsRepository = userSettingsRepository;
        }

        public IEnumerable<CurrentUserSettingsDto.UserSettingsFndConfigurationDto> GetUserSettings(Guid currentUserUid)
        {
            // This calls Init every time, not the InitIfNeeded used for clinical note types,
            // before the items are read.
            _userSettingsRepository.Init(currentUserUid);
            // Each item is read into an anonymous pair so the Uid is parsed once and can be used
            // both for the filter and for Id. Items whose Uid is Guid.Empty are dropped. Two
            // entries that both have DisplayOrder 1 are ordered by Name.
            return _userSettingsRepository.GetItems("fndconfigurations")
                .Select(xml => new { xml, id = xml.GetAttributeValue<Guid>("Uid") })
                .Where(a => a.id != Guid.Empty)
                .Select(a => new CurrentUserSettingsDto.UserSettingsFndConfigurationDto()
                {
                    Id = a.id,
                    DisplayOrder = a.xml.GetAttributeValue<int>("DisplayOrder"),
                    Name = a.xml.GetAttributeValue<string>("Name"),
                })
                .OrderBy(n => n.DisplayOrder)
                .ThenBy(n => n.Name)
                .ToList();
        }
    }
}
