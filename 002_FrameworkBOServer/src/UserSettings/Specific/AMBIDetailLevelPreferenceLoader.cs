/*
 * Loads the user's AMBI detail level preference through the cached loader base by reading the
 * repository's other settings under a fixed key.
 */
using AppService.Caching.InMemory;
using AppService.Core.Models.Users.Settings;
using FrameworkBO.Server.Interfaces.UserSettings;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.UserSettings.Specific;

public class AMBIDetailLevelPreferenceLoader : SpecificSettingLoader<object>
{
    public AMBIDetailLevelPreferenceLoader(IDralanoCache dralanoCache) : base(dralanoCache)
    {
    }

    public override Guid Id => SystemGuid.UserSettingAMBIDetailLevelPreferenceUid;

    protected override object Load(IPrmCurrentUserSettingsRepository userSettingsRepository, Guid userId)
    {
        // The value is returned as object, so a caller gets it untyped and must cast it back to
        // AMBIDetailLevelPreferences; Debtor is passed along with the key.
        return userSettingsRepository.GetOtherSettings<AMBIDetailLevelPreferences>("AMBIDetailLevelPreference", AMBIDetailLevelPreferences.Debtor);
    }
}
