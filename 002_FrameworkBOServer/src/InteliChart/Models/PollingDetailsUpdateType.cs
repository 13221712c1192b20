/*
 * Unknown is 0, so an unassigned value defaults to Unknown.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public enum PollingDetailsUpdateType
    {
        Unknown = 0,
        Person = 1,
        Appointment = 2,
    }
}
