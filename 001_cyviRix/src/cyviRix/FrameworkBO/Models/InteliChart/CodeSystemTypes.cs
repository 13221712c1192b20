/*
 * Maps code system types to numeric identifiers, with SNOMED fixed at 39.
 */
namespace cyviRix.FrameworkBO.Models.InteliChart
{
    public enum CodeSystemTypes
    {
        SNOMED = 39
    }
}
