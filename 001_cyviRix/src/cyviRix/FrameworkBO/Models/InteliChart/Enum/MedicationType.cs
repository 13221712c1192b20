/*
 * Medication kinds are numbered 1 to 3, so default zero matches no member.
 */
namespace cyviRix.FrameworkBO.Models.InteliChart.Enum
{
    public enum MedicationType
    {
        OTC=1,
        Prescription=2,
        Unknown=3
    };
}
