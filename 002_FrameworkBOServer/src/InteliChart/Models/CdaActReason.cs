/*
 * Lists reasons with explicit values 1 to 8; the default value 0 has no member.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public enum CdaActReason
    {
        Immunity = 1,
        MedicalPrecaution = 2,
        OutOfStock = 3,
        PatientObjection = 4,
        PhilosophicalObjection = 5,
        ReligiousObjection = 6,
        VaccineEfficacyConcerns = 7,
        VaccineSafetyConcerns = 8
    }
}
