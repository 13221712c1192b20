using System;

namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>A versioned row of a patient history table: rows of one item share the grouping key.</summary>
    public interface IPatientHistoryItem
    {
        Guid PK { get; }
        Guid GroupingUid { get; }
    }
}
