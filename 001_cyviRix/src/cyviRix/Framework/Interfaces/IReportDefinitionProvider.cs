using System.Collections.Generic;
using Neo.Core;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// A report definition: its RDL, its data queries and how they are modified (DataQueryModifier).
    /// </summary>
    public interface IReportDefinitionProvider
    {
        ObjectContext Context { get; }
        string Rdl { get; }
        int Modifier { get; }
        IEnumerable<ReportQueryInfo> ReportQueryInfos { get; }
    }
}
