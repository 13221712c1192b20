/*
 * Holds the text, type, timeout and parameter list of one data store command, along with a plain
 * IDbDataParameter that AddParameter creates and adds to the command's list.
 */
using System.Collections.Generic;
using System.Data;
using Neo.Core;

namespace Neo.Database
{
    public class DataStoreCommand : IDataStoreCommand
    {
        public DataStoreCommand() : this(null) { }
        public DataStoreCommand(string commandText) : this(commandText, null) { }
        /// <summary>
        /// Without an explicit timeout the command gets 30.
        /// </summary>
        public DataStoreCommand(string commandText, List<IDataParameter> parameters) : this(commandText, parameters, 30) { }

        public DataStoreCommand(string commandText, List<IDataParameter> parameters, int timeout)
        {
            CommandText = commandText;
            // A null list is replaced by an empty one, so AddParameter can add without a check.
            Parameters = parameters ?? new List<IDataParameter>();
            Timeout = timeout;
            // Every constructor leaves the command as plain text.
            CommandType = CommandType.Text;
        }

        public string CommandText { get; set; }
        public CommandType CommandType { get; set; }
        public List<IDataParameter> Parameters { get; set; }
        public int Timeout { get; set; }
        /// <summary>
        /// CommandTimeout and Command are second names over Timeout and CommandText; setting either
        /// one changes both.
        /// </summary>
        public int CommandTimeout { get { return Timeout; } set { Timeout = value; } }
        public string Command { get { return CommandText; } set { CommandText = value; } }

        public DbDataParameter AddParameter(string name, object value)
        {
            var parameter = new DbDataParameter(name, value);
            Parameters.Add(parameter);
            // Returned so the caller can still set DbType, Direction or Size.
            return parameter;
        }

        public override string ToString()
        {
            return CommandText;
        }
    }

    /// <summary>A command an object context runs through its data store.</summary>
    public class DbObjectContextCommand : DataStoreCommand
    {
        public DbObjectContextCommand() { }
        public DbObjectContextCommand(string commandText) : base(commandText) { }
    }

    public class DbDataParameter : IDbDataParameter
    {
        public DbDataParameter() { }

        public DbDataParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
        public DbType DbType { get; set; }
        public ParameterDirection Direction { get; set; }
        /// <summary>
        /// Fixed at true; there is no setter.
        /// </summary>
        public bool IsNullable { get { return true; } }
        public string SourceColumn { get; set; }
        public DataRowVersion SourceVersion { get; set; }
        public byte Precision { get; set; }
        public byte Scale { get; set; }
        public int Size { get; set; }
    }
}
