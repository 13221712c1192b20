using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Neo.Core;
using Neo.Database;

namespace Neo.SqlClient
{
    /// <summary>
    /// Neo's SQL Server implementation: its trace category, command timeouts, parameter values and command builders.
    /// Generating SQL from qualifiers needs SQL Server, which can't run here: those calls throw NotSupportedException
    /// naming the call.
    /// </summary>
    public class SqlImplFactory
    {
        public SqlImplFactory() { Trace = new NeoTracing("Neo.SqlClient"); }

        public NeoTracing Trace { get; private set; }

        /// <summary>A builder for commands on the table <paramref name="table"/>.</summary>
        public IDbCommandBuilder CreateCommandBuilder(DataTable table)
        {
            return new SqlCommandBuilder(table);
        }

        /// <summary>Command timeouts (seconds) of tables slower than the default, by table name.</summary>
        public static readonly Dictionary<string, int> CommandTimeouts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Applies the timeout set for the table (CommandTimeouts) to the command.</summary>
        public static void SetCommandTimeout(string tableName, SqlCommand command)
        {
            int seconds;
            if (tableName != null && CommandTimeouts.TryGetValue(tableName, out seconds))
                command.CommandTimeout = seconds;
        }

        /// <summary>The value to send for <paramref name="value"/>: DBNull for null, an entity object's primary key, an enum's number.</summary>
        public static object GetParameterValue(object value, DataColumn column)
        {
            if (value == null)
                return DBNull.Value;
            var entity = value as IEntityObject;
            if (entity != null)
                return entity.GetPrimaryKeyValue();
            if (value is Enum)
                return Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            return value;
        }
    }

    /// <summary>Writes SQL Server commands for one table.</summary>
    public class SqlCommandBuilder : IDbCommandBuilder
    {
        readonly DataTable table;

        public SqlCommandBuilder(DataTable table)
        {
            this.table = table;
            Parameters = new System.Collections.Generic.List<IDataParameter>();
        }

        public string Command { get; private set; }
        public System.Collections.Generic.List<IDataParameter> Parameters { get; private set; }

        public void WritePivot(IFetchSpecification fetchSpec, string pivotColumn, string[] pivotValues)
        {
            throw new NotSupportedException("SqlCommandBuilder.WritePivot(" + table.TableName + ", " + pivotColumn + ") needs SQL Server");
        }
    }
}
