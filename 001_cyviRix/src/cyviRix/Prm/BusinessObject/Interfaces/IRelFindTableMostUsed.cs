using Neo.Core;

namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>A most-frequently or most-recently used row of a find table.</summary>
    public interface IRelFindTableMostUsed : IEntityObject
    {
    }
}
