using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A to-many relation of RelPersonRace objects, read with GetProperty&lt;RelPersonRaceRelation&gt;.</summary>
    public class RelPersonRaceRelation : RelatedObjectList<RelPersonRace> { }
}
