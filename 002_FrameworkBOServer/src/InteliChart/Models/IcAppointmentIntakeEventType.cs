/*
 * NotSet is 0, the default, so an unassigned value reads as NotSet. The Mobile members, 4 to 6,
 * are separate codes.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public enum IcAppointmentIntakeEventType
    {
        NotSet = 0,
        PatientAuthentication = 1,
        PatientComplete = 2,
        PracticeComplete = 3,
        PatientAuthenticationMobile = 4,
        PatientCompleteMobile = 5,
        PatientArrivedMobile = 6
    }
}
