/*
 * Value 2 is skipped and 0 is unnamed, so casting either gives no member.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public enum ImmunizationStatus
    {
        HasImmunization = 1,
        RefusedImmunization = 3
    }
}
