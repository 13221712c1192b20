/*
 * Runs a query against SQL Server with Windows integrated security and maps each row of the first
 * result set onto a new instance of a caller-supplied type, matching column names to public
 * properties. The generic SelectSingleResultSet overloads build the connection string from a
 * (Server, Database) pair, usually obtained through GetNames, call the untyped overloads and cast
 * the objects back to T. ExecuteQuery reads the column metadata once, turning each mapped column
 * into a ColumnDefnintion via GetColumnDefnintion and MapTypesWithNullSubstitution. SetByGeneric
 * then writes every value, turning DBNull into null or a type-specific default, and falling back
 * to text when the property type does not match the SQL type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using cyviRix.FrameworkBO.Interfaces;

using Neo.Core;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    internal static partial class SqlHelper
    {
        /// <summary>
        /// Returns empty strings for both names when the provider is null, which leaves Data Source
        /// and Initial Catalog empty in the connection string.
        /// </summary>
        public static (string Server, string Database) GetNames(IAppServerDbContext _dbContextProvider)
        {
            var server_dbName = (Server: string.Empty, Database: string.Empty);
            if (_dbContextProvider != null)
            {
                var DdEntityConnection = _dbContextProvider.DBContext.Database;
                var Server = _dbContextProvider.DBContext.Server;

                server_dbName.Database = DdEntityConnection;
                server_dbName.Server = Server;
            }

            return server_dbName;
        }
        /// <summary>
        /// Extension form for ObjectContext; the data store must implement ISqlDataStore, or the
        /// cast throws InvalidCastException.
        /// </summary>
        public static (string Server, string Database) GetNames(this ObjectContext _objectContext)
        {
            var server_dbName = (Server: string.Empty, Database: string.Empty);
            if (_objectContext != null)
            {
                var DdEntityConnection = ((ISqlDataStore)_objectContext.DbDataStore).Database;
                var Server = ((ISqlDataStore)_objectContext.DbDataStore).DatabaseServer;

                server_dbName.Database = DdEntityConnection;
                server_dbName.Server = Server;
            }

            return server_dbName;
        }

        /// <summary>
        /// Example: ("sqlhost", "Clinic") gives "Data Source=sqlhost;Initial
        /// Catalog=Clinic;Integrated Security=true;", so the login uses the process's Windows
        /// identity. The names are inserted verbatim.
        /// </summary>
        private static string GetConnectionString((string Server, string Database) Names)
        {
            var connectionString = $"Data Source={Names.Server};Initial Catalog={Names.Database};Integrated Security=true;";
            return connectionString;
        }
        /// <summary>
        /// Binds exactly one parameter. resultType is typeof(T), so each item built by
        /// Activator.CreateInstance is already a T and the cast holds; T needs a public
        /// parameterless constructor.
        /// </summary>
        public static List<T> SelectSingleResultSet<T>(string query, string parameterName, object paramterValue, (string Server, string Database) Names)
        {
            var resultList = SelectSingleResultSet(GetConnectionString(Names), query, parameterName, paramterValue, typeof(T));
            var result = new List<T>(resultList.Count);

            foreach (var item in resultList)
            {
                result.Add((T)item);
            }

            return result;
        }
        /// <summary>
        /// Parameterless variant; the result list is pre-sized to the row count.
        /// </summary>
        public static List<T> SelectSingleResultSet<T>(string query, (string Server, string Database) Names)
        {
            var resultList = SelectSingleResultSet(GetConnectionString(Names), query, typeof(T));
            var result = new List<T>(resultList.Count);

            foreach (var item in resultList)
            {
                result.Add((T)item);
            }

            return result;
        }

        /// <summary>
        /// Only SQL time columns get a conversion, turning the TimeSpan from the reader into a
        /// DateTime; for every other type null is returned, and the value is assigned unchanged.
        /// </summary>
        internal static Func<object, object> GetBaseTypeHelper(string SQLTypes)
        {
            switch (SQLTypes)
            {
                case "time":
                    {
                        return DateTimeHelper.FromTimeOnly;
                    }
            }
            return null;
        }

        /// <summary>
        /// Supplies text formatters for date, time and datetime columns that land in string-typed
        /// properties; other SQL types fall back to value.ToString() in SetByGeneric.
        /// </summary>
        internal static Func<object, string> GetToStringHelper(string SQLTypes)
        {
            switch (SQLTypes)
            {
                case "date":
                    {
                        return StringHelper.FromDateOnly;
                    }
                case "time":
                    {
                        return StringHelper.FromTimeOnly;
                    }
                case "datetime":
                    {
                        return StringHelper.FromDateTime;
                    }
            }
            return null;
        }

        internal class StringHelper
        {
            /// <summary>
            /// Anything that is not a DateTime yields an empty string. Otherwise the output is a
            /// four-digit year, the current culture's abbreviated month name and a two-digit day,
            /// joined by hyphens.
            /// </summary>
            internal static string FromDateOnly(object source)
            {
                var d = source as DateTime?;
                if (d == null)
                {
                    return string.Empty;
                }

                var result = d.Value.ToString("yyyy-MMM-dd");
                return result;
            }
            /// <summary>
            /// Converts via the value's text, so a TimeSpan such as 13:45:30 is reparsed by
            /// Convert.ToDateTime under the current culture and printed as "13:45:30" in 24-hour
            /// form.
            /// </summary>
            internal static string FromTimeOnly(object source)
            {
                var t = source as TimeSpan?;
                var d = Convert.ToDateTime(source.ToString());
                var result = d.ToString("HH:mm:ss");

                return result;
            }
            /// <summary>
            /// Also round-trips through text, then formats as year, abbreviated month, day and
            /// 24-hour time.
            /// </summary>
            internal static string FromDateTime(object source)
            {
                var t = source as TimeSpan?;
                var d = Convert.ToDateTime(source.ToString());
                var result = d.ToString("yyyy-MMM-dd HH:mm:ss");

                return result;
            }
        }

        internal class DateTimeHelper
        {
            /// <summary>
            /// A non-TimeSpan input yields DateTime.MinValue. Example: a TimeSpan of 1.13:45:30.250
            /// becomes DateTime.MinValue's date at 13:45:30.250, because only the hour-and-below
            /// components are used and the whole days are dropped.
            /// </summary>
            internal static object FromTimeOnly(object source)
            {
                var t = source as TimeSpan?;
                if (t == null)
                {
                    return DateTime.MinValue;
                }

                var tt = t.Value;
                var d = new DateTime(DateTime.MinValue.Year, DateTime.MinValue.Month, DateTime.MinValue.Day, tt.Hours, tt.Minutes, tt.Seconds, tt.Milliseconds);

                return d;
            }
        }

        /// <summary>
        /// Returns the .NET type names a property may have to receive the SQL value directly, plus
        /// the default written into non-nullable properties when the column is NULL. Narrower
        /// integer SQL types also list the wider .NET types, so tinyint accepts Byte through Int64
        /// properties. SQL types not listed get an empty list and a null default, which sends them
        /// down the string path.
        /// </summary>
        internal static (string[] TargetTypes, object NullValue) MapTypesWithNullSubstitution(string SQLtype)
        {
            // https://www.mssqltips.com/sqlservertutorial/196/sql-server-data-type-mappings/
            switch (SQLtype)
            {
                case "smallmoney":
                case "decimal":
                case "numeric":
                case "money":
                    return (new[] { "System.Decimal" }, Decimal.Zero);

                case "datetime":
                case "date":
                case "time":
                    return (new[] { "System.DateTime" }, DateTime.MinValue);

                case "varchar":
                case "ntext":
                case "nchar":
                case "nvarchar":
                case "text":
                case "char":
                    return (new[] { "System.String" }, string.Empty);

                case "bigint":
                    return (new[] { "System.Int64" }, 0);

                case "int":
                    return (new[] { "System.Int64", "System.Int32" }, 0);

                case "smallint":
                    return (new[] { "System.Int64", "System.Int32", "System.Int16" }, 0);

                case "tinyint":
                    return (new[] { "System.Int64", "System.Int32", "System.Int16", "System.Byte" }, 0);

                case "bit":
                    return (new[] { "System.Boolean" }, false);

                case "float":
                    return (new[] { "System.Double" }, 0D);

                case "real":
                    return (new[] { "System.Single" }, 0F);

                case "uniqueidentifier":
                    return (new[] { "System.Guid" }, Guid.Empty);

                // Others that will produce a null value check exception

                case "sql_variant":
                    return (new[] { "System.Object" }, null);

            }
            return (new string[] { }, null);
        }

        /// <summary>
        /// Builds one definition per visible column that has a matching property, keeping the
        /// column ordinal. Type names are lowercased so they match the lowercase switch labels in
        /// the mapping helpers.
        /// </summary>
        internal static ColumnDefnintion[] GetColumnDefnintions(SqlDataReader sqlDataReader, Type resultType)
        {
            var result = new List<ColumnDefnintion>();

            var n = sqlDataReader.VisibleFieldCount;
            for (var ii = 0; ii < n; ii++)
            {
                var sqlType = sqlDataReader.GetDataTypeName(ii).ToLower();
                var sqlName = sqlDataReader.GetName(ii);

                var columnDefnintion = GetColumnDefnintion(resultType, sqlName, sqlType, ii);
                if (columnDefnintion != null)
                {
                    result.Add(columnDefnintion);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Tries an exact-case property match first, then a case-insensitive public instance match,
        /// so a column CustomerId fills a CustomerID property; fields are never considered.
        /// Example: a SQL int read into a long? property is typed, nullable, with NullValue 0. The
        /// same column read into a string property fails the type match, so UseStringType is set
        /// and NullValue is null.
        /// </summary>
        internal static ColumnDefnintion GetColumnDefnintion(Type resultType, string SQLname, string SQLtype, int SQLindex)
        {
            var prop = resultType.GetProperty(SQLname)
                       ??
                       resultType.GetProperty(SQLname, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance);
            
            if (prop == null)
                return null; // Resulting SQL did not return this column

            var typeInfo = MapTypesWithNullSubstitution(SQLtype);
            // The substring test in IsOneOfThese also matches the Nullable wrapper's full name, so
            // int? and int both count as typed.
            var useString = !IsOneOfThese(prop.PropertyType.FullName, typeInfo.TargetTypes);
            var result = new ColumnDefnintion
            {
                IsNullable = Nullable.GetUnderlyingType(prop.PropertyType) != null || prop.PropertyType.FullName == "System.String",
                NullValue = useString ? null : typeInfo.NullValue,
                PropertyInfo = prop,
                SQLindex = SQLindex,
                SQLname = SQLname,
                ToBaseTypeHelper = GetBaseTypeHelper(SQLtype),
                ToStringHelper = GetToStringHelper(SQLtype),
                UseStringType = useString,
            };
            return result;
        }

        private static void AddParametersToCommand(SqlCommand sqlCommand, SqlParameter[] parameters)
        {
            // No parameters, return
            if (parameters == null || parameters.Length == 0)
                return;
            foreach (var p in parameters)
            {
                // Blank parameter, skip
                if (p.ParameterName.Length == 0)
                    continue;
                if (p.ParameterName[0] != '@')
                    p.ParameterName = "@" + p.ParameterName;
                sqlCommand.Parameters.Add(p);
            }
        }

        /// <summary>
        /// Per-column mapping, computed once per query and reused for every row.
        /// </summary>
        internal class ColumnDefnintion
        {
            public bool IsNullable { get; set; }
            public object NullValue { get; set; }
            public System.Reflection.PropertyInfo PropertyInfo { get; set; }
            public int SQLindex { get; set; }
            public string SQLname { get; set; }
            public Func<object, object> ToBaseTypeHelper { get; set; }

            public Func<object, string> ToStringHelper { get; set; }

            public bool UseStringType { get; set; }
        }

        /// <summary>
        /// Wraps a single name/value pair; AddParametersToCommand later adds the @ prefix if it is
        /// missing.
        /// </summary>
        internal static IList<object> SelectSingleResultSet(string connectionString, string query, string queryParameterName, object queryParameterValue, Type resultType)
        {
            var parameter = new SqlParameter(queryParameterName, queryParameterValue);
            var parameters = new[] { parameter };

            return SelectSingleResultSet(connectionString, query, parameters, resultType);
        }
        internal static IList<object> SelectSingleResultSet(string connectionString, string query, SqlParameter queryParameter, Type resultType)
        {
            var parameters = new[] { queryParameter };
            return SelectSingleResultSet(connectionString, query, parameters, resultType);
        }
        /// <summary>
        /// The connection is opened inside ExecuteQuery and disposed when the using block ends,
        /// including when the query throws.
        /// </summary>
        internal static IList<object> SelectSingleResultSet(string connectionString, string query, SqlParameter[] parameters, Type resultType)
        {
            // Resulting table data will be stored in a dynamic list
            var table = new List<object>();

            // Create a new SqlConnection object, it will automatically closed/disposed when it leaves the scope of using block
            using (var sqlConnection = new SqlConnection(connectionString))
            {
                // define a new SqlCommand object by passing our query and the currently active SqlConnection
                var sqlCommand = new SqlCommand(query, sqlConnection);

                AddParametersToCommand(sqlCommand, parameters);

                ExecuteQuery(resultType, table, sqlConnection, sqlCommand);
            }

            // return the dynamic list of values
            return table;
        }
        /// <summary>
        /// The same as the overload above but with no parameters, so the query text must be
        /// complete on its own.
        /// </summary>
        internal static IList<object> SelectSingleResultSet(string connectionString, string query, Type resultType)
        {
            // Resulting table data will be stored in a dynamic list
            var table = new List<object>();

            // Create a new SqlConnection object, it will automatically closed/disposed when it leaves the scope of using block
            using (var sqlConnection = new SqlConnection(connectionString))
            {
                // define a new SqlCommand object by passing our query and the currently active SqlConnection
                var sqlCommand = new SqlCommand(query, sqlConnection);

                ExecuteQuery(resultType, table, sqlConnection, sqlCommand);
            }
            // return the dynamic list of values
            return table;
        }

        /// <summary>
        /// Column definitions are built only after HasRows is true, so an empty result returns an
        /// empty list without reading metadata. If no column maps to a property, no rows are read
        /// and the list stays empty rather than holding default instances. Each row object is added
        /// to the table before its properties are set.
        /// </summary>
        private static void ExecuteQuery(Type resultType, List<object> table, SqlConnection sqlConnection, SqlCommand sqlCommand)
        {
            // Open our connection
            sqlConnection.Open();

            // Execute the query
            var sqlDataReader = sqlCommand.ExecuteReader();

            // Do we have any rows? The following function calls control if a row has data or not.
            if (sqlDataReader.HasRows)
            {
                var columnDefinitions = GetColumnDefnintions(sqlDataReader, resultType);

                // Do we have any defintions? The following function calls control if a column is known or not.
                if (columnDefinitions.Length > 0)
                {
                    var n = columnDefinitions.Length;
                    while (sqlDataReader.Read())
                    {
                        var resultRow = Activator.CreateInstance(resultType);
                        // Assign row to returned table
                        table.Add(resultRow);

                        // Process each column
                        for (var cc = 0; cc < n; cc++)
                        {
                            // SQLindex is used rather than cc because unmapped columns were
                            // skipped. With columns A, X, B where only A and B map, B's definition
                            // sits at position 1 but has SQLindex 2.
                            var sqlColumnIndex = columnDefinitions[cc].SQLindex;

                            // using GetValue will always return a value, using GetSqlValue will return a SqlNull value.
                            var value = sqlDataReader.GetValue(sqlColumnIndex);

                            // The bool result is not checked, so a failed assignment leaves that
                            // property at its constructor value and the row is still returned.
                            SetByGeneric(value, resultType, resultRow, columnDefinitions[cc]);
                        }
                    }
                }
            }

            // Close objects
            sqlDataReader.Close();
            sqlConnection.Close();
        }

        /// <summary>
        /// A substring test on the full type name, so "System.Nullable`1[[System.Int32, ...]]"
        /// matches System.Int32. An empty list returns false, sending unknown SQL types down the
        /// string path.
        /// </summary>
        internal static bool IsOneOfThese(string FullName, string[] TargetTypes)
        {
            if (TargetTypes.Length == 0)
                return false;
            for (var ii = 0; ii < TargetTypes.Length; ii++)
            {
                if (FullName.Contains(TargetTypes[ii]))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// String path: DBNull becomes null; otherwise the value goes through ToStringHelper or
        /// ToString(). Typed path: the value is assigned, passed through ToBaseTypeHelper when one
        /// exists. On DBNull the property gets null if nullable, or else NullValue, such as 0 for a
        /// non-nullable int column. Any exception from SetValue or a helper is caught and reported
        /// as false.
        /// </summary>
        internal static bool SetByGeneric(object value, Type resultType, object target, ColumnDefnintion columnDefnintion)
        {
            var isNull = value is DBNull;
            try
            {
                // This section cannot deal with DBNull as a legitimate value. So there is special processing for DBNull or for the NullValue

                // Handling a raw string
                if (columnDefnintion.UseStringType)
                {
                    if (isNull)
                        columnDefnintion.PropertyInfo.SetValue(target, null);
                    else if (columnDefnintion.ToStringHelper == null)
                        columnDefnintion.PropertyInfo.SetValue(target, value.ToString());
                    else
                        columnDefnintion.PropertyInfo.SetValue(target, columnDefnintion.ToStringHelper(value));

                    return true;
                }

                // Handling a typed value

                // If the value is not DBNull, then it is not NULL (and it's not an error)
                if (!isNull)
                    columnDefnintion.PropertyInfo.SetValue(target, columnDefnintion.ToBaseTypeHelper == null ? value : columnDefnintion.ToBaseTypeHelper(value));
                else
                {
                    // If the value is of DBNull type, the property is of a nullable type
                    if (columnDefnintion.IsNullable)
                        columnDefnintion.PropertyInfo.SetValue(target, null);
                    else
                        // It's not nullable, so we convert the value to the known NullValue
                        columnDefnintion.PropertyInfo.SetValue(target, columnDefnintion.NullValue);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
