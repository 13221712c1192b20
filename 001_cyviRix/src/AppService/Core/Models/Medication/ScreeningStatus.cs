/*
 * Lists screening outcomes; Clear is member zero and therefore the default value.
 */
namespace AppService.Core.Models.Medication
{
    public enum ScreeningStatus
    {
        Clear,
        Expired,
        FdbOutdated,
        NoResults,
        Results,
        Warning
    }
}
