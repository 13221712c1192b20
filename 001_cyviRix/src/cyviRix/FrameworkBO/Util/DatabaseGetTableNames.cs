/*
 * Lists table or view names from INFORMATION_SCHEMA.TABLES in the database named by the context,
 * sorted by name and optionally limited to names starting with a prefix. Start is the task entry
 * point. It turns a TableType enum into the SQL type string and passes the prefix to
 * GetTableNames, which builds the query text and collects the name column of each row.
 */
using cyviRix.Framework;
using cyviRix.Framework.DB;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Service;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace cyviRix.FrameworkBO.Util
{
  public class DatabaseGetTableNames : SecuredSyncTask
  {
    public enum TableType { VIEW, BASE_TABLE }

    public DatabaseGetTableNames()
    {
    }

    public List<string> GetTableNames(IDBContext dbContext, string tableType, string tableName)
    {
      List<string> objList = new List<string>();

      string tableNameLike = tableName;
      if (!string.IsNullOrEmpty(tableNameLike))
      {
        // Escape a trailing underscore so it is not treated as a wildcard
        if (tableName.EndsWith("_"))
        {
          // Example: "PAT_" becomes "PAT[_]", giving LIKE 'PAT[_]%'. Underscores elsewhere in the
          // name still act as wildcards.
          tableNameLike = tableName.Substring(0, tableName.Length - 1);
          tableNameLike += "[_]";
        }
      }
      
      StringBuilder objSql = new StringBuilder();
      // TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, TABLE_TYPE
      objSql.AppendFormat("SELECT TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, TABLE_TYPE ");
      objSql.AppendFormat(" FROM INFORMATION_SCHEMA.TABLES ");
      // Single quotes are doubled so that each value stays inside its string literal.
      objSql.AppendFormat(" WHERE TABLE_TYPE = '{0}' ", tableType.Replace("'", "''"));
      if (!string.IsNullOrEmpty(tableNameLike))
      {
        objSql.AppendFormat(" AND TABLE_NAME LIKE '{0}%' ", tableNameLike.Replace("'", "''"));
      }
      objSql.AppendFormat(" ORDER BY TABLE_NAME ASC ");

      String dbServer = dbContext.Server;
      String dbName = dbContext.Database;
      using (SqlConnection conn = SqlLib.GetConnection(dbServer, dbName, "GetTableNames"))
      {
        using (SqlDataReader dr = SqlLib.ExecuteReader(conn, CommandType.Text, objSql.ToString()))
        {
          if (dr.HasRows)
          {
            string tblName = null;
            // Column index 2, read below, is TABLE_NAME, matching the SELECT order.
            while (dr.Read())
            {
              // Get table name
              tblName = dr.GetValue(2).ToString();
              // Add it to list
              objList.Add(tblName);
            }
          }
          dr.Close();
        }
        conn.Close();
      }

      return objList;
    }

    public override object Start(IDBContext dbContext, params object[] parameters)
    {
      List<string> objList = null;
      // Returns null unless exactly two parameters are passed.
      if (parameters.Length != 2) return objList;

      String tableType = string.Empty;
      // Anything other than a TableType leaves tableType empty, so the method returns null below.
      if (parameters[0] is TableType)
      {
        // The enum name's underscore becomes a space, so the SQL filter gets "VIEW" or "BASE TABLE".
        tableType = ((TableType)parameters[0]).ToString().Replace('_', ' ');
      }
      String tableName = string.Empty;
      // A null second parameter means no name filter, so every table of that type is listed.
      if (parameters[1] != null)
      {
        tableName = parameters[1].ToString();
      }

      if(string.IsNullOrEmpty(tableType))
      {
        return objList;
      }

      objList = GetTableNames(dbContext, tableType, tableName);
      return objList;
    }
    
  }
}
