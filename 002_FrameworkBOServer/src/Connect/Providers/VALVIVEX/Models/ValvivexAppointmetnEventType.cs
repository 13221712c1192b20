/*
 * Names a Valvivex event's channel; Unknown is first, so it is zero.
 */
namespace FrameworkBO.Server.Connect.Providers.VALVIVEX.Models
{
    public enum ValvivexAppointmetnEventType
    {
        Unknown,
        Voice,
        SMS,
        Email
    }
}
