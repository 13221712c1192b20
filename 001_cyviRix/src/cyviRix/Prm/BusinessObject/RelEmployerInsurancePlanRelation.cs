using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A to-many relation of RelEmployerInsurancePlan objects, read with GetProperty&lt;RelEmployerInsurancePlanRelation&gt;.</summary>
    public class RelEmployerInsurancePlanRelation : RelatedObjectList<RelEmployerInsurancePlan> { }
}
