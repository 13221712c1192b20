/*
 * Builds one diagnostic string for an IHaveAPatient: its external id, then last name, comma, first
 * name.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;

namespace FrameworkBO.Server.InteliChart.Extensions
{
    public static class IHaveAPatientExtension
    {
        public static string PatientDM(this IHaveAPatient patient) =>
            $"PatientID({patient.PatientExternalId}) Name({patient.PatientLastName}, {patient.PatientFirstName})";
    }
}
