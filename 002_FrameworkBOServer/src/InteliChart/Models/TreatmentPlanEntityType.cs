/*
 * Medication is 0, so an unassigned value reads as Medication.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public enum TreatmentPlanEntityType
    {
        Medication = 0,
        Orders = 1,
        Appointment = 2
    }
}
