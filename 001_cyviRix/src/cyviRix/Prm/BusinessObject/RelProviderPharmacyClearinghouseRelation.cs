using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A to-many relation of RelProviderPharmacyClearinghouse objects, read with GetProperty&lt;RelProviderPharmacyClearinghouseRelation&gt;.</summary>
    public class RelProviderPharmacyClearinghouseRelation : RelatedObjectList<RelProviderPharmacyClearinghouse> { }
}
