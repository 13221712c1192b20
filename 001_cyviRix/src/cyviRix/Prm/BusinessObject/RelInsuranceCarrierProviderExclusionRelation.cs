using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A to-many relation of RelInsuranceCarrierProviderExclusion objects, read with GetProperty&lt;RelInsuranceCarrierProviderExclusionRelation&gt;.</summary>
    public class RelInsuranceCarrierProviderExclusionRelation : RelatedObjectList<RelInsuranceCarrierProviderExclusion> { }
}
