/*
 * Gives each setting loader a per-user cache entry with a one-hour absolute expiry. Load either
 * skips the cache and reloads under a lock, or reads the cached wrapper and, on a miss, checks
 * again under the lock before loading. Subclasses supply only Id, which forms part of the cache
 * key, and the protected Load.
 */
using AppService.Caching.InMemory;
using FrameworkBO.Server.Interfaces.UserSettings;

namespace FrameworkBO.Server.UserSettings.Specific;

public abstract class SpecificSettingLoader<T> : ISpecificSettingLoader<T>
{
    private readonly IDralanoCache _dralanoCache;
    private readonly TimeSpan _settingExpiration = TimeSpan.FromHours(1);
    /// <summary>
    /// There is one lock per loader instance, so loads of this setting for different users run one
    /// at a time.
    /// </summary>
    private readonly object _loadingLock = new();

    public abstract Guid Id { get; }
    protected abstract T Load(IPrmCurrentUserSettingsRepository userSettingsRepository, Guid userId);

    protected SpecificSettingLoader(IDralanoCache dralanoCache)
    {
        _dralanoCache = dralanoCache;
    }

    public T Load(IPrmCurrentUserSettingsRepository userSettingsRepository, Guid userId, bool useCachedUserSettings)
    {
        if (!useCachedUserSettings)
        {
            lock (_loadingLock)
            {
                return LoadAndCache(userSettingsRepository, userId);
            }
        }

        var specificSetting = _dralanoCache.Get<SettingCacheWrapper<T>>(SettingCacheKey(userId));
        if (specificSetting == null)
        {
            lock (_loadingLock)
            {
                // This second read inside the lock catches a value that another thread loaded and
                // cached while this one waited.
                specificSetting = _dralanoCache.Get<SettingCacheWrapper<T>>(SettingCacheKey(userId));
                if (specificSetting == null)
                {
                    return LoadAndCache(userSettingsRepository, userId);
                }
            }
        }

        return specificSetting.Value;
    }

    private T LoadAndCache(IPrmCurrentUserSettingsRepository userSettingsRepository, Guid userId)
    {
        var setting = Load(userSettingsRepository, userId);
        _dralanoCache.Add(SettingCacheKey(userId), new SettingCacheWrapper<T>(setting), new()
        {
            AbsoluteExpiration = DateTime.UtcNow.Add(_settingExpiration)
        });

        return setting;
    }

    private string SettingCacheKey(Guid userId) => $"SpecificSetting:{Id}:User:{userId}";
}

/// <summary>
/// A null setting is stored inside a non-null wrapper, so it counts as a cache hit and is not
/// reloaded on every call.
/// </summary>
public class SettingCacheWrapper<T>
{
    public SettingCacheWrapper(T value)
    {
        Value = value;
    }

    public T Value { get; }
}
