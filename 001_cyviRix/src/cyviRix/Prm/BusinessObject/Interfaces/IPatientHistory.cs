using System;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>A patient history row as the history comparers order it.</summary>
    public interface IPatientHistory : IEntityObject
    {
        Guid HistoryGroupUid { get; }
        Guid QuestionUid { get; }
        bool IsActive { get; }
        DateTime? InactiveDate { get; }
        DateTime OriginCreateTime { get; }
        DateTime LastModifiedDate { get; }
        int DisplayOrder { get; }
    }
}
