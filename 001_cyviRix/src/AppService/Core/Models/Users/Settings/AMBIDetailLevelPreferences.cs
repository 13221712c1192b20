/*
 * Two detail-level preferences; Debtor is zero and so the default.
 */
namespace AppService.Core.Models.Users.Settings
{
    public enum AMBIDetailLevelPreferences
    {
        Debtor,
        SigningForm
    }
}
