/*
 * Five actions. Existing is 0, so it is the value of an unset field.
 */
namespace AppService.Core.Models.Lists.Medications
{
    public enum MedicationAction
    {
        Existing,
        Offboarded,
        Onboarded,
        Skip,
        Stop
    }
}
