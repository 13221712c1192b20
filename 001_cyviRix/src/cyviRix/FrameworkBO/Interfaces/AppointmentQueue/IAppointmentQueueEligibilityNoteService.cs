/*
 * Builds an eligibility note string from a nullable status code and the member, subscriber and
 * other-payer identifiers.
 */
namespace cyviRix.FrameworkBO.Interfaces.AppointmentQueue
{
    public interface IAppointmentQueueEligibilityNoteService
    {
        string GenerateNote(int? EligibilityStatus, string PlanMemberID, string EligibilitySubscriberID, string OtherPayerTypeCode);
    }
}
