/*
 * Lets a model expose settable patient first name, last name and external id.
 */
namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public interface IHaveAPatient
    {
        string PatientFirstName { get; set; }
        string PatientLastName { get; set; }
        string PatientExternalId { get; set; }
    }
}
