using System.Collections.Generic;
using System.Data;
using Neo.Core;

namespace Neo.Database
{
    /// <summary>Writes a database command (text and parameters) for a table.</summary>
    public interface IDbCommandBuilder
    {
        string Command { get; }
        List<IDataParameter> Parameters { get; }
        /// <summary>Writes a select of the rows matching <paramref name="fetchSpec"/> pivoted on <paramref name="pivotColumn"/>.</summary>
        void WritePivot(IFetchSpecification fetchSpec, string pivotColumn, string[] pivotValues);
    }
}
