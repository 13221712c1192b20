/*
 * Show/hide choices for a menu filter; Hide is value 0 and so the default.
 */
namespace AppService.Core.Models.AppointmentQueue
{
    public enum ActionMenuFilterShowHideTypes
    {
        Hide,
        Show,
        ShowAll,
        ShowFirst
    }
}
