/*
 * Purpose : Encapsulate logic about retrieving extended properties from database.
 * */
using cyviRix.Framework.DB;
using cyviRix.Framework.Interfaces;


using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;



namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// Reads SQL Server extended properties and column metadata for a dbo table or view and returns
    /// them as a dictionary keyed by object name, where each value maps property names to values.
    /// Start checks four positional parameters, turns the two enum values into their names and
    /// hands off to GetExtendedProperties. That method lists extended properties through
    /// fn_listextendedproperty and groups the sorted rows by object name. For tables and views it
    /// then adds SQL type, derived CLR type and ordinal position from INFORMATION_SCHEMA.COLUMNS.
    /// GetReportColumns and GetSelectColumnsAndExtendedProperties build one entry per column
    /// instead, and the latter then overlays extended properties. The class has no fields, and each
    /// query opens and closes its own connection through SqlLib.
    /// </summary>
    public class DatabaseExtendedProperties : Framework.Service.SecuredSyncTask
    {
        #region CTOR
        /// <summary>
        /// Nothing is set up here; every method takes the database context it needs as an argument.
        /// </summary>
        public DatabaseExtendedProperties()
        {
        }
        #endregion

        #region Local methods

        /// <summary>
        /// Builds the result in two passes: extended properties grouped per object name, then for
        /// TABLE or VIEW the column types and positions added to those groups. Only objects that
        /// have at least one extended property appear in the result.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> GetExtendedProperties(IDBContext dbContext, string level1ObjectType, string level1ObjectName, string level2ObjectType, string level2ObjectName)
        {
            Dictionary<string, Dictionary<string, string>> dicNameAndExtendedProperies = new Dictionary<string, Dictionary<string, string>>();
            // Property map of the group being filled. It stays null until the first row opens a
            // group.
            Dictionary<string, string> dicExtPropValues = null;

            // Object types are quoted unless they are NULL or DEFAULT; a null type becomes '' rather than DEFAULT.
            string strLevel1ObjectType = ToObjectTypeArgument(level1ObjectType);
            // A null or empty name, or the text NULL in any case, becomes the bare DEFAULT
            // keyword. Any other name is quoted with embedded quotes doubled, so Order's becomes
            // 'Order''s'. A name spelled default in any case is also left as the bare keyword.
            string strLevel1ObjectName = string.IsNullOrEmpty(level1ObjectName) ? "DEFAULT" : level1ObjectName;
            if (strLevel1ObjectName.ToUpper() == "NULL")
            {
                strLevel1ObjectName = "DEFAULT";
            }
            if (strLevel1ObjectName.ToUpper() != "DEFAULT")
            {
                strLevel1ObjectName = "'" + EscapeSqlLiteral(strLevel1ObjectName) + "'";
            }

            // Level-2 type and name are normalised exactly like level 1, so an omitted column name
            // lists properties for every column.
            string strLevel2ObjectType = ToObjectTypeArgument(level2ObjectType);
            string strLevel2ObjectName = string.IsNullOrEmpty(level2ObjectName) ? "DEFAULT" : level2ObjectName;
            if (strLevel2ObjectName.ToUpper() == "NULL")
            {
                strLevel2ObjectName = "DEFAULT";
            }
            if (strLevel2ObjectName.ToUpper() != "DEFAULT")
            {
                strLevel2ObjectName = "'" + EscapeSqlLiteral(strLevel2ObjectName) + "'";
            }

            StringBuilder sb = new StringBuilder();
            // Level 0 is fixed to schema dbo, and the null first argument asks for every property
            // name. The ORDER BY objname is required by the grouping loop below, which only starts
            // a new group when the name changes.
            sb.AppendFormat("SELECT objtype, objname, name, value FROM fn_listextendedproperty(null,'schema','dbo',{0},{1},{2},{3}) ORDER BY objname, name", strLevel1ObjectType, strLevel1ObjectName, strLevel2ObjectType, strLevel2ObjectName);

            string RemoteServer = dbContext.Server;
            string RemoteDB = dbContext.Database;

            using (SqlConnection conn = SqlLib.GetConnection(RemoteServer, RemoteDB, "GetExtendedProperties"))
            {
                using (SqlDataReader dr = SqlLib.ExecuteReader(conn, CommandType.Text, sb.ToString()))
                {
                    if (dr.HasRows)
                    {
                        string strObjType = null;
                        string strObjName = null;
                        string strName = null;
                        string strValue = null;

                        // Object name of the open group. Starting empty means the first row always
                        // opens a group.
                        string strObjNameTEMP = string.Empty;
                        while (dr.Read())
                        {
                            strObjType = dr.GetValue(0).ToString();
                            strObjName = dr.GetValue(1).ToString();
                            strName = dr.GetValue(2).ToString();
                            strValue = dr.GetValue(3).ToString();

                            // With rows (ColA, Caption), (ColA, Format), (ColB, Caption), the loop
                            // builds ColA with two entries. It stores ColA when ColB appears, and
                            // ColB is stored after the loop.
                            if (strObjNameTEMP != strObjName)
                            {
                                // On the first row there is no finished group yet to store.
                                if (!string.IsNullOrEmpty(strObjNameTEMP))
                                {
                                    dicNameAndExtendedProperies.Add(strObjNameTEMP, dicExtPropValues);
                                }
                                strObjNameTEMP = strObjName;
                                dicExtPropValues = new Dictionary<string, string>();
                            }
                            // Dictionary.Add throws ArgumentException if the same property name
                            // occurs twice within one group.
                            dicExtPropValues.Add(strName, strValue);
                        }

                        //Add the last one
                        if (!string.IsNullOrEmpty(strObjNameTEMP) && dicExtPropValues != null)
                        {
                            dicNameAndExtendedProperies.Add(strObjNameTEMP, dicExtPropValues);
                        }
                    }
                    dr.Close();
                }
                conn.Close();
            }

            // Exact, case-sensitive match against the enum names, so TABLE matches but table does
            // not. Start always passes enum names.
            if (Level1ObjectType.TABLE.ToString() == level1ObjectType || Level1ObjectType.VIEW.ToString() == level1ObjectType)
            {
                sb = new StringBuilder();
                sb.AppendFormat(@"SELECT TABLE_NAME, COLUMN_NAME, ORDINAL_POSITION, DATA_TYPE ");
                sb.AppendFormat(@"FROM INFORMATION_SCHEMA.COLUMNS ");
                // Columns are selected by table name alone; the query does not filter on schema.
                sb.AppendFormat(@"WHERE TABLE_NAME = '{0}' ", EscapeSqlLiteral(level1ObjectName));
                sb.AppendFormat(@"ORDER BY COLUMN_NAME");

                using (SqlConnection conn = SqlLib.GetConnection(RemoteServer, RemoteDB, "GetExtendedProperties"))
                {
                    using (SqlDataReader dr = SqlLib.ExecuteReader(conn, CommandType.Text, sb.ToString()))
                    {

                        if (dr.HasRows)
                        {
                            string sName = string.Empty;
                            string sSQLType = string.Empty;
                            int ordinalPos = -1;

                            while (dr.Read())
                            {
                                sName = dr.GetValue(1).ToString().Trim();
                                sSQLType = dr.GetValue(3).ToString().Trim();
                                // ORDINAL_POSITION is converted through its string form into an
                                // int.
                                ordinalPos = Convert.ToInt32(dr.GetValue(2).ToString());


                                if (!string.IsNullOrEmpty(sName) && !string.IsNullOrEmpty(sSQLType))
                                {
                                    // Linear scan of the groups, comparing the trimmed key to the
                                    // column name without regard to case. Columns that have no
                                    // group get no type information, and only the first matching
                                    // group is updated.
                                    foreach (var item in dicNameAndExtendedProperies)
                                    {
                                        // this is the sub-dictionary, we need to fill in
                                        // Add the SQL data type, ordinal position, and so on.
                                        if (item.Key.Trim().ToUpper() == sName.ToUpper())
                                        {
                                            // These keys sit in the same map as the extended
                                            // properties, and Add throws if a property with one of
                                            // these names already exists.
                                            item.Value.Add("SQL_DATA_TYPE", sSQLType);
                                            item.Value.Add("CLR_DATA_TYPE", DeriveCLRType(sSQLType));
                                            item.Value.Add("ORDINAL_POSITION", ordinalPos.ToString());
                                            break;
                                        }

                                    }

                                }
                            }
                        }
                        dr.Close();
                    }
                    conn.Close();
                }
            }
            return dicNameAndExtendedProperies;
        }

        #region NEW 24Jun2014

        /// <summary>
        /// Returns one entry per column of a table or view, built from INFORMATION_SCHEMA.COLUMNS
        /// alone. Any other level-1 type returns an empty dictionary without touching the database.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> GetReportColumns(IDBContext dbContext, string level1ObjectType, string level1ObjectName, string level2ObjectType, string level2ObjectName)
        {
            Dictionary<string, Dictionary<string, string>> dicNameAndExtendedProperies = new Dictionary<string, Dictionary<string, string>>();
            Dictionary<string, string> dicExtPropValues = null;

            if (Level1ObjectType.TABLE.ToString() == level1ObjectType || Level1ObjectType.VIEW.ToString() == level1ObjectType)
            {
                string RemoteServer = dbContext.Server;
                string RemoteDB = dbContext.Database;

                string strObjNameTEMP = string.Empty;
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(@"SELECT TABLE_NAME, COLUMN_NAME, ORDINAL_POSITION, DATA_TYPE ");
                sb.AppendFormat(@"FROM INFORMATION_SCHEMA.COLUMNS ");
                sb.AppendFormat(@"WHERE TABLE_NAME = '{0}' ", EscapeSqlLiteral(level1ObjectName));
                sb.AppendFormat(@"ORDER BY COLUMN_NAME");

                using (SqlConnection conn = SqlLib.GetConnection(RemoteServer, RemoteDB, "GetExtendedProperties"))
                {
                    using (SqlDataReader dr = SqlLib.ExecuteReader(conn, CommandType.Text, sb.ToString()))
                    {

                        if (dr.HasRows)
                        {
                            string sName = string.Empty;
                            string sSQLType = string.Empty;
                            int ordinalPos = -1;

                            while (dr.Read())
                            {
                                sName = dr.GetValue(1).ToString().Trim();
                                sSQLType = dr.GetValue(3).ToString().Trim();
                                ordinalPos = Convert.ToInt32(dr.GetValue(2).ToString());


                                if (!string.IsNullOrEmpty(sName) && !string.IsNullOrEmpty(sSQLType))
                                {
                                    // The two audit columns are left out, compared
                                    // case-insensitively.
                                    if (sName.ToUpper() != "LASTMODIFIEDBYUID" && sName.ToUpper() != "LASTMODIFIEDDATE")
                                    {
                                        dicExtPropValues = new Dictionary<string, string>();
                                        dicExtPropValues.Add("SQL_DATA_TYPE", sSQLType);
                                        dicExtPropValues.Add("CLR_DATA_TYPE", DeriveCLRType(sSQLType));
                                        dicExtPropValues.Add("ORDINAL_POSITION", ordinalPos.ToString());

                                        // The header defaults to the column name, and the
                                        // parameter name is that name with an @ prefix, so
                                        // CustomerId gives @CustomerId.
                                        dicExtPropValues.Add("COLUMN_HEADER", sName);
                                        dicExtPropValues.Add("PARAMETER_NAME", "@" + sName);

                                        // Entries are keyed by the trimmed column name as the
                                        // catalog returns it.
                                        dicNameAndExtendedProperies.Add(sName, dicExtPropValues);
                                    }
                                }
                            }
                        }
                        dr.Close();
                    }
                    conn.Close();
                }
            }
            return dicNameAndExtendedProperies;

        }

        /// <summary>
        /// Builds the same per-column entries as GetReportColumns, then overlays the table's
        /// extended properties onto them. A property can therefore replace a derived value such as
        /// COLUMN_HEADER. Non-table and non-view types return an empty dictionary.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> GetSelectColumnsAndExtendedProperties(IDBContext dbContext, string level1ObjectType, string level1ObjectName, string level2ObjectType, string level2ObjectName)
        {
            Dictionary<string, Dictionary<string, string>> dicNameAndExtendedProperies = new Dictionary<string, Dictionary<string, string>>();
            Dictionary<string, string> dicExtPropValues = null;

            if (Level1ObjectType.TABLE.ToString() == level1ObjectType || Level1ObjectType.VIEW.ToString() == level1ObjectType)
            {
                string RemoteServer = dbContext.Server;
                string RemoteDB = dbContext.Database;

                string strObjNameTEMP = string.Empty;
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(@"SELECT TABLE_NAME, COLUMN_NAME, ORDINAL_POSITION, DATA_TYPE ");
                sb.AppendFormat(@"FROM INFORMATION_SCHEMA.COLUMNS ");
                sb.AppendFormat(@"WHERE TABLE_NAME = '{0}' ", EscapeSqlLiteral(level1ObjectName));
                sb.AppendFormat(@"ORDER BY COLUMN_NAME");

                using (SqlConnection conn = SqlLib.GetConnection(RemoteServer, RemoteDB, "GetExtendedProperties"))
                {
                    using (SqlDataReader dr = SqlLib.ExecuteReader(conn, CommandType.Text, sb.ToString()))
                    {

                        if (dr.HasRows)
                        {
                            string sName = string.Empty;
                            string sSQLType = string.Empty;
                            int ordinalPos = -1;

                            while (dr.Read())
                            {
                                sName = dr.GetValue(1).ToString().Trim();
                                sSQLType = dr.GetValue(3).ToString().Trim();
                                ordinalPos = Convert.ToInt32(dr.GetValue(2).ToString());


                                if (!string.IsNullOrEmpty(sName) && !string.IsNullOrEmpty(sSQLType))
                                {
                                    if (sName.ToUpper() != "LASTMODIFIEDBYUID" && sName.ToUpper() != "LASTMODIFIEDDATE")
                                    {
                                        dicExtPropValues = new Dictionary<string, string>();
                                        dicExtPropValues.Add("SQL_DATA_TYPE", sSQLType);
                                        dicExtPropValues.Add("CLR_DATA_TYPE", DeriveCLRType(sSQLType));
                                        dicExtPropValues.Add("ORDINAL_POSITION", ordinalPos.ToString());

                                        dicExtPropValues.Add("COLUMN_HEADER", sName);
                                        dicExtPropValues.Add("PARAMETER_NAME", "@" + sName);

                                        dicNameAndExtendedProperies.Add(sName, dicExtPropValues);
                                    }
                                }
                            }
                        }
                        dr.Close();
                    }
                    conn.Close();
                }
                #region Add Extended Properties
                // The level-1 type is quoted without the NULL/DEFAULT check. Inside this branch it
                // can only be TABLE or VIEW.
                string strLevel1ObjectType = "'" + EscapeSqlLiteral(level1ObjectType) + "'";
                string strLevel1ObjectName = string.IsNullOrEmpty(level1ObjectName) ? "DEFAULT" : level1ObjectName;
                if (strLevel1ObjectName.ToUpper() == "NULL")
                {
                    strLevel1ObjectName = "DEFAULT";
                }
                if (strLevel1ObjectName.ToUpper() != "DEFAULT")
                {
                    strLevel1ObjectName = "'" + EscapeSqlLiteral(strLevel1ObjectName) + "'";
                }

                // The level-2 type and name follow the same NULL/DEFAULT rules as in
                // GetExtendedProperties.
                string strLevel2ObjectType = ToObjectTypeArgument(level2ObjectType);
                string strLevel2ObjectName = string.IsNullOrEmpty(level2ObjectName) ? "DEFAULT" : level2ObjectName;
                if (strLevel2ObjectName.ToUpper() == "NULL")
                {
                    strLevel2ObjectName = "DEFAULT";
                }
                if (strLevel2ObjectName.ToUpper() != "DEFAULT")
                {
                    strLevel2ObjectName = "'" + EscapeSqlLiteral(strLevel2ObjectName) + "'";
                }
                StringBuilder sb1 = new StringBuilder();
                // Row order matters less here than in GetExtendedProperties, since each row is
                // matched to its column individually instead of grouped.
                sb1.AppendFormat("SELECT objtype, objname, name, value FROM fn_listextendedproperty(null,'schema','dbo',{0},{1},{2},{3}) ORDER BY objname, name", strLevel1ObjectType, strLevel1ObjectName, strLevel2ObjectType, strLevel2ObjectName);
                using (SqlConnection conn = SqlLib.GetConnection(RemoteServer, RemoteDB, "GetExtendedProperties"))
                {
                    using (SqlDataReader dr = SqlLib.ExecuteReader(conn, CommandType.Text, sb1.ToString()))
                    {
                        if (dr.HasRows)
                        {
                            string strObjType = null;
                            string strObjName = null;
                            string strName = null;
                            string strValue = null;

                            while (dr.Read())
                            {
                                strObjType = dr.GetValue(0).ToString();
                                strObjName = dr.GetValue(1).ToString();
                                strName = dr.GetValue(2).ToString();
                                strValue = dr.GetValue(3).ToString();
                                // Rows with an empty object name or property name are skipped.
                                if (!string.IsNullOrEmpty(strObjName) && !string.IsNullOrEmpty(strName))
                                {
                                    foreach (var item in dicNameAndExtendedProperies)
                                    {
                                        // Object names are matched to column keys after trimming
                                        // and upper-casing. Properties for objects that are not
                                        // collected columns, including the excluded audit columns,
                                        // are dropped.
                                        if (item.Key.Trim().ToUpper() == strObjName.ToUpper())
                                        {
                                            // Add fails with ArgumentException when the key
                                            // already exists, and the value is then overwritten
                                            // through the indexer. For example, a property
                                            // COLUMN_HEADER = Customer replaces the default
                                            // CustomerId. Any other exception is ignored and that
                                            // row is skipped.
                                            try
                                            {
                                                item.Value.Add(strName, strValue);
                                            }
                                            catch (Exception ex)
                                            {
                                                if (ex is ArgumentException)
                                                {
                                                    try
                                                    { item.Value[strName] = strValue; }
                                                    catch { }
                                                }
                                            }
                                            // Stops after the first matching column.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        dr.Close();
                    }
                    conn.Close();
                }
                #endregion
            }
            return dicNameAndExtendedProperies;
        }

        #endregion

        /// <summary>
        /// Doubles each single quote so the value stays inside a T-SQL string literal. Null returns
        /// null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// NULL or DEFAULT (any case) becomes the bare keyword DEFAULT; any other type is quoted.
        /// </summary>
        private static string ToObjectTypeArgument(string objectType)
        {
            // The NULL and DEFAULT checks ignore case, so null, Default and NULL all give the
            // keyword.
            if (objectType != null && (objectType.ToUpper() == "NULL" || objectType.ToUpper() == "DEFAULT"))
            {
                return "DEFAULT";
            }
            return "'" + EscapeSqlLiteral(objectType) + "'";
        }

        /// <summary>
        /// Maps an INFORMATION_SCHEMA DATA_TYPE name to a CLR type name by comparing it with
        /// SqlDbType member names without regard to case. For example, nvarchar upper-cases to
        /// NVARCHAR, which matches SqlDbType.NVarChar and yields System.String.
        /// </summary>
        private string DeriveCLRType(string sSQLType)
        {
            string sRet = string.Empty;
            // Each branch upper-cases both sides, so the casing the catalog uses does not matter.
            // A null type would throw, but every caller passes only non-empty types.
            if (sSQLType.ToUpper() == SqlDbType.UniqueIdentifier.ToString().ToUpper())
            {
                sRet = "System.Guid";
            }
            else if (sSQLType.ToUpper() == SqlDbType.VarChar.ToString().ToUpper())
            {
                sRet = "System.String";
            }
            else if (sSQLType.ToUpper() == SqlDbType.NVarChar.ToString().ToUpper())
            {
                sRet = "System.String";
            }
            else if (sSQLType.ToUpper() == SqlDbType.Date.ToString().ToUpper())
            {
                sRet = "System.DateTime";
            }
            else if (sSQLType.ToUpper() == SqlDbType.DateTime.ToString().ToUpper())
            {
                sRet = "System.DateTime";
            }
            else if (sSQLType.ToUpper() == SqlDbType.DateTime2.ToString().ToUpper())
            {
                sRet = "System.DateTime";
            }
            else if (sSQLType.ToUpper() == SqlDbType.Bit.ToString().ToUpper())
            {
                sRet = "System.Boolean";
            }
            else if (sSQLType.ToUpper() == SqlDbType.TinyInt.ToString().ToUpper())
            {
                sRet = "System.Byte";
            }
            else if (sSQLType.ToUpper() == SqlDbType.SmallInt.ToString().ToUpper())
            {
                sRet = "System.Int16";
            }
            else if (sSQLType.ToUpper() == SqlDbType.Int.ToString().ToUpper())
            {
                sRet = "System.Int32";
            }
            else if (sSQLType.ToUpper() == SqlDbType.BigInt.ToString().ToUpper())
            {
                sRet = "System.Int64";
            }
            else if (sSQLType.ToUpper() == SqlDbType.Decimal.ToString().ToUpper())
            {
                sRet = "System.Decimal";
            }
            else if (sSQLType.ToUpper() == SqlDbType.Float.ToString().ToUpper())
            {
                sRet = "System.Double";
            }
            else if (sSQLType.ToUpper() == SqlDbType.Money.ToString().ToUpper())
            {
                sRet = "System.Decimal";
            }
            else if (sSQLType.ToUpper() == SqlDbType.Real.ToString().ToUpper())
            {
                sRet = "System.Single";
            }
            else if (sSQLType.ToUpper() == SqlDbType.Xml.ToString().ToUpper())
            {
                sRet = "System.String";
            }
            else if (sSQLType.ToUpper() == SqlDbType.Text.ToString().ToUpper())
            {
                sRet = "System.String";
            }
            // Types not listed, such as char or varbinary, return an empty string instead of a
            // type name.
            return sRet;
        }
        #endregion

        /// <summary>
        /// Expects level-1 type, level-1 name, level-2 type and level-2 name, in that order.
        /// Returns null for the wrong count, a message string for a missing argument, or the
        /// dictionary from GetExtendedProperties, so callers must check the type of the result.
        /// </summary>
        public override object Start(IDBContext dbContext, params object[] parameters)
        {
            Dictionary<string, Dictionary<string, string>> dic = null;
            // A wrong parameter count returns null, not an error message.
            if (parameters.Length != 4)
            {
                return dic;
            }

            string sLevel1ObjectType = string.Empty;
            // Only a Level1ObjectType value is accepted. A plain string such as TABLE leaves the
            // type empty, and the message below is returned.
            if (parameters[0] is Level1ObjectType)
            {
                sLevel1ObjectType = ((Level1ObjectType)parameters[0]).ToString();
            }

            // A non-null value that is not a string throws InvalidCastException here.
            string sLevel1ObjectName = (string)parameters[1];

            string sLevel2ObjectType = string.Empty;
            if (parameters[2] is Level2ObjectType)
            {
                sLevel2ObjectType = ((Level2ObjectType)parameters[2]).ToString();
            }

            // The level-2 name may be null or empty; GetExtendedProperties turns it into DEFAULT
            // to cover all level-2 objects.
            string sLevel2ObjectName = (string)parameters[3];

            if (string.IsNullOrEmpty(sLevel1ObjectType))
            {
                return "Invalid Request : Level1ObjectType is not set.  Use Level1ObjectType enumeration type.";
            }

            if (string.IsNullOrEmpty(sLevel1ObjectName))
            {
                return "Invalid Request : Level1ObjectName is not set.  This is your View or Table name.";
            }

            if (string.IsNullOrEmpty(sLevel2ObjectType))
            {
                return "Invalid Request : Level2ObjectType is not set.  User Level2ObjectType enumeration type.";
            }

            // The enum names go straight into fn_listextendedproperty as level-1 and level-2
            // types. Level1ObjectType.NULL and Level2ObjectType.NULL become the DEFAULT keyword
            // there.
            dic = GetExtendedProperties(dbContext, sLevel1ObjectType, sLevel1ObjectName, sLevel2ObjectType, sLevel2ObjectName);
            return dic;
        }
        #region NESTED TYPE
        /// <summary>
        /// Member names are sent as text, so renaming a member changes the SQL argument. TABLE and
        /// VIEW are also the only names that trigger the column lookups.
        /// </summary>
        public enum Level1ObjectType : int
        {
            AGGREGATE, DEFAULT, FUNCTION,
            LOGICAL_FILE_NAME, PROCEDURE, QUEUE, RULE,
            SYNONYM, TABLE, TYPE, VIEW, XML_SCHEMA_COLLECTION,
            NULL,
        }
        /// <summary>
        /// Only the member name is used, for example COLUMN, and never the underlying int value.
        /// </summary>
        public enum Level2ObjectType : int
        {
            DEFAULT, COLUMN, CONSTRAINT,
            EVENT_NOTIFICATION, INDEX, PARAMETER, TRIGGER, NULL,
        }
        #endregion
    }
}
