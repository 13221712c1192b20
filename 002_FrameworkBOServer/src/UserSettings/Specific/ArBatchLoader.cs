/*
 * Builds a user's AR batch setting from the repository's current batch id, its required flag and
 * its name, and the loader base caches it per user.
 */
using AppService.Caching.InMemory;
using AppService.Core.Models.Users.Settings;
using FrameworkBO.Server.Interfaces.UserSettings;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.UserSettings.Specific;

public class ArBatchLoader : SpecificSettingLoader<CurrentUserSettingsDto.ARBatchDto>
{
    public ArBatchLoader(IDralanoCache dralanoCache) : base(dralanoCache)
    {
    }

    public override Guid Id => SystemGuid.UserSettingArBatchUid;

    protected override CurrentUserSettingsDto.ARBatchDto Load(IPrmCurrentUserSettingsRepository userSettingsRepository, Guid userId)
    {
        // A new DTO is built on each uncached load. The repository must already be initialized for
        // the user, because userId is not read here.
        return new CurrentUserSettingsDto.ARBatchDto
        {
            ARBatchId = userSettingsRepository.ARBatchUid,
            ARBatchRequired = userSettingsRepository.ARBatchRequired,
            ARBatchName = userSettingsRepository.ARBatchName
        };
    }
}
