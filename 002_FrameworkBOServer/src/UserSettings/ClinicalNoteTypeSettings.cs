/*
 * Gets a user's clinical note types: it makes sure the shared user-settings repository is
 * initialised for that user, then passes the repository to the mapping service, which reads the
 * note types from it.
 */
using AppService.Core.Models.Users.Settings;
using FrameworkBO.Server.Interfaces.UserSettings;
using cyviRix.FrameworkBO.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Server.UserSettings
{
    public class ClinicalNoteTypeSettings : IClinicalNoteTypeSettings
    {
        private readonly ICurrentUserMappingService _currentUserMappingService;
        private readonly IPrmCurrentUserSettingsRepository _userSettingsRepository;

        public ClinicalNoteTypeSettings(ICurrentUserMappingService currentUserMappingService,
            IPrmCurrentUserSettingsRepository userSettingsRepository)
        {
            _currentUserMappingService = currentUserMappingService;
            _userSettingsRepository = userSettingsRepository;
        }

        public IEnumerable<CurrentUserSettingsDto.UserSettingsClinicalNoteTypeDto> GetUserSettings(Guid currentUserUid)
        {
            // The mapping service reads from this same repository instance, so initialisation has
            // to come first; ToList gives the caller a finished list.
            _userSettingsRepository.InitIfNeeded(currentUserUid);
            return _currentUserMappingService.GetClinicalNoteTypes(_userSettingsRepository).ToList();
        }
    }
}
