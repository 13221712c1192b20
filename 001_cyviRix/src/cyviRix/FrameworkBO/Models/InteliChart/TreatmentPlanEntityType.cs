/*
 * Treatment plan entity kinds are numbered from zero, making Medication the default value.
 */
namespace cyviRix.FrameworkBO.Models.InteliChart
{
    public enum TreatmentPlanEntityType
    {
        Medication = 0,
        Orders = 1,
        Appointment = 2
    }
}
