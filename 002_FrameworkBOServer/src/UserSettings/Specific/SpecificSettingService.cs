/*
 * Gathers several specific settings for the current user in one call. Each distinct id is matched
 * to a registered loader. The repository is initialized once, before the first load, and that
 * result decides whether loaders may use their caches. An unknown id or a failed initialization
 * ends the call with a failure and drops the settings already gathered.
 */
using AppService.Core.Models.Users.Settings;
using AppService.Core.Services.Users;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.UserSettings;
using System.Linq;

namespace FrameworkBO.Server.UserSettings.Specific;

public class SpecificSettingService : ISpecificSettingService
{
    private readonly IReadOnlyDictionary<Guid, ISpecificSettingLoader<object>> _loaderById;
    private readonly IPrmCurrentUserSettingsRepository _userSettingsRepository;
    private readonly ICurrentUserContext _currentUserContext;

    public SpecificSettingService(IEnumerable<ISpecificSettingLoader<object>> specificSettingsLoaders, IPrmCurrentUserSettingsRepository userSettingsRepository, ICurrentUserContext currentUserContext)
    {
        // ToDictionary throws if two registered loaders report the same Id.
        _loaderById = specificSettingsLoaders.ToDictionary(x => x.Id);
        _userSettingsRepository = userSettingsRepository;
        _currentUserContext = currentUserContext;
    }

    public CommandResult<CurrentUserSettingsDto.UserSettingsDto> GetSettings(IEnumerable<Guid> settingIds, bool ignoreCache = false, bool loginInitialLoad = false)
    {
        var userId = _currentUserContext.CurrentUser.UserId;
        // Lazy delays Init until the first known id, so an empty list or an unknown first id never
        // reaches the repository. The settingsLoaded output, which is influenced by ignoreCache,
        // becomes the flag that lets loaders read cached values.
        var initInfo = new Lazy<(bool success, string errorMessage, bool useCachedUserSettings)>(() => _userSettingsRepository.Init(userId, out var errorMessage, out var settingsLoaded, ignoreCache)
            ? (true, errorMessage, settingsLoaded)
            : (false, errorMessage, false));
        var results = new Dictionary<Guid, object>();
        foreach (var settingId in settingIds.Distinct())
        {
            if (!_loaderById.TryGetValue(settingId, out var loader))
            {
                return CommandResult.Failure<CurrentUserSettingsDto.UserSettingsDto>($"'{settingId}' is not a valid specific setting");
            }

            var (success, errorMessage, useCachedUserSettings) = initInfo.Value;
            if (!success)
            {
                return CommandResult.Failure<CurrentUserSettingsDto.UserSettingsDto>(errorMessage);
            }

            // The ids were made distinct above, so Add never meets a duplicate key; for example,
            // ids {A, A, B} give two entries.
            results.Add(settingId, loader.Load(_userSettingsRepository, userId, useCachedUserSettings));
        }

        return new CurrentUserSettingsDto.UserSettingsDto
        {
            UserSettings = results
        };
    }
}
