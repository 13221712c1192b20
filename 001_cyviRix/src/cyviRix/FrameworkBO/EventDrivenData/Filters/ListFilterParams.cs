using System;
using Neo.Core;

namespace cyviRix.FrameworkBO.EventDrivenData.Filters
{
    /// <summary>Which saved list filter to read, and the context to read it through.</summary>
    public class ListFilterParams
    {
        public Guid FilterId { get; set; }
        public ObjectContext ObjContext { get; set; }
    }
}
