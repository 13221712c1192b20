/*
 * Enum with one member, Unknown, which is its zero value and so the default.
 */
namespace AppService.Core.Models.Patients
{
    public enum EligibilityPlanStatuses
    {
        Unknown
    }
}
