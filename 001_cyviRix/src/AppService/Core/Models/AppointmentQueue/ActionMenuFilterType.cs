/*
 * Conditions that can key a menu filter, numbered 0 to 6 in declared order, so reordering changes
 * their numbers.
 */
namespace AppService.Core.Models.AppointmentQueue
{
    public enum ActionMenuFilterType
    {
        HasAPatientPortalAccountFilter,
        HasAPatientScheduleFilter,
        HasASelectedMessageFilter,
        HasASelectedPatientFilter,
        HasAVisitFilter,
        HasAnOwnershipFilter,
        HasAppointmentQueueFilter
    }
}
