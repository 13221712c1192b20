/*
 * Unknown is 0, so an unassigned value defaults to Unknown.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public enum VendorUpdateIdType
    {
        Unknown = 0,
        PersonId = 1,
        AppointmentId = 2,
        OnBehalfOfPersonId = 3
    }
}
