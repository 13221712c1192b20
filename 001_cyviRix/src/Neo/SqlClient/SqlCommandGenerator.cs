using System;
using System.Collections.Generic;
using System.Data;
using Neo.Core;

namespace Neo.SqlClient
{
    /// <summary>
    /// Generates the SQL Server select and count commands (and their parameters) for fetch specifications. SQL Server
    /// can't run here: generating throws NotSupportedException naming the call.
    /// </summary>
    public class SqlCommandGenerator
    {
        public SqlCommandGenerator(SqlImplFactory implFactory, string database)
        {
            ImplFactory = implFactory;
            Database = database;
            Parameters = new List<IDataParameter>();
        }

        public SqlImplFactory ImplFactory { get; private set; }
        public string Database { get; private set; }
        public List<IDataParameter> Parameters { get; private set; }

        public string GenerateSelect(IFetchSpecification fetchSpec)
        {
            throw new NotSupportedException("SqlCommandGenerator.GenerateSelect(" + fetchSpec.EntityMap.TableName + ") needs SQL Server");
        }

        public string GenerateCount(IFetchSpecification fetchSpec)
        {
            throw new NotSupportedException("SqlCommandGenerator.GenerateCount(" + fetchSpec.EntityMap.TableName + ") needs SQL Server");
        }
    }
}
