using AppService.Core.Models.Settings;

namespace AppService.Core.Services.Settings
{
    /// <summary>
    /// The practice's own settings.
    /// </summary>
    public interface IPracticeSettingsService
    {
        PracticeAddressDto GetPracticeAddress();
    }
}
