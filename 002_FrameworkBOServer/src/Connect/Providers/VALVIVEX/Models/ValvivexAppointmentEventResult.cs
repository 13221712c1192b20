/*
 * Lists seventeen outcomes a Valvivex appointment event can report. No values are given, so each
 * member's number is its position from zero, and inserting or reordering members shifts the
 * numbers of later ones.
 */
namespace FrameworkBO.Server.Connect.Providers.VALVIVEX.Models
{
    public enum ValvivexAppointmentEventResult
    {
        Answered,
        HungUp,
        DeliveryFailed,
        Busy,
        NoAnswer,
        AnsweredByMachine,
        Confirmation,
        Cancellation,
        Initiated,
        Viewed,
        Ringing,
        Queued,
        Delivered,
        Expired,
        NotQueued,
        NotSent,
        AlreadyConfirmed
    }
}
