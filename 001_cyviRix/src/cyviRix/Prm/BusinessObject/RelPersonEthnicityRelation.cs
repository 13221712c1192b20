using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A to-many relation of RelPersonEthnicity objects, read with GetProperty&lt;RelPersonEthnicityRelation&gt;.</summary>
    public class RelPersonEthnicityRelation : RelatedObjectList<RelPersonEthnicity> { }
}
