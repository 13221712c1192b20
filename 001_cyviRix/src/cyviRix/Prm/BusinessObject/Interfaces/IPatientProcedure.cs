using System;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>
    /// A patient procedure record as the most-recent reduction and its comparers walk it: marked once it has been
    /// grouped, ordered by record date then sort date (or last modified date), or by description.
    /// </summary>
    public interface IPatientProcedure : IEntityObject
    {
        bool IsProcessed { get; set; }
        string FullDescription { get; }
        DateTime RecordDateTime { get; }
        DateTime? RecordDateTimeNull { get; }
        DateTime SortDate { get; }
        DateTime LastModifiedDate { get; }
    }
}
