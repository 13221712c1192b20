using System;

namespace FrameworkBO.Server.Interfaces.UserSettings
{
    /// <summary>
    /// Loads one specific user setting, known by its Id; covariant so every loader can be taken as ISpecificSettingLoader&lt;object&gt;.
    /// </summary>
    public interface ISpecificSettingLoader<out T>
    {
        Guid Id { get; }
        T Load(IPrmCurrentUserSettingsRepository userSettingsRepository, Guid userId, bool useCachedUserSettings);
    }
}
