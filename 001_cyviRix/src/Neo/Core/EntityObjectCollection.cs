namespace Neo.Core
{
    /// <summary>The collection an entity's to-many relation hands out (its live related list derives from it).</summary>
    public class EntityObjectCollection<T> : EntityObjectList<T> where T : class, IEntityObject
    {
    }
}
