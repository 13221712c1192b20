/*
 * Members are listed out of numeric order, but every value is explicit, so their order has no
 * effect.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public enum CodeSystemType
    {
        // 100-39
        SNOMED = 39,
        
        // Remaining from PremiumPortalCommon
        FDA = 50,
        LOINC = 13,
        CPT4 = 16
    }
}
