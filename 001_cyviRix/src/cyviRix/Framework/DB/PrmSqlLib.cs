using System;
using System.Data;
using System.Data.Common;
using Neo.Core;

namespace cyviRix.Framework.DB
{
    /// <summary>
    /// The local cache database of a client (SQL Server Compact file or SQL Server database): connections,
    /// commands and parameters for it, and creating or deleting it.
    /// </summary>
    public abstract class PrmSqlLib
    {
        public abstract string DatabaseName { get; }
        /// <summary>Where the database is (file path, or server and database).</summary>
        public abstract string DatabasePath { get; }
        public abstract bool DatabaseExist { get; }
        public abstract DbConnection CreateConnection();
        public abstract DbCommand CreateCommand();
        public abstract DbParameter CreateParameter(string name, object value);
        public abstract void CreateDatabase();
        /// <summary>False, with the reason in error, when the database could not be deleted.</summary>
        public abstract bool DeleteDatabase(out string error);

        /// <summary>A parameter for a column of an entity's table, typed as the column; a null value is DBNull.</summary>
        public DbParameter CreateParameter(IEntityMap emap, string column, object value)
        {
            DbParameter parameter = CreateParameter(column, value ?? DBNull.Value);
            parameter.DbType = ToDbType(emap.GetPropertySqlType(column));
            return parameter;
        }

        /// <summary>The column's SQL type as written in CREATE TABLE.</summary>
        public virtual string GetColumnType(IEntityMap emap, string column)
        {
            SqlDbType type = emap.GetPropertySqlType(column);
            switch (type)
            {
                case SqlDbType.NVarChar: case SqlDbType.VarChar: case SqlDbType.NText: case SqlDbType.Text: return "ntext";
                case SqlDbType.VarBinary: case SqlDbType.Image: return "image";
                case SqlDbType.Decimal: return "numeric(19,4)";
                default: return type.ToString().ToLowerInvariant();
            }
        }

        public int ExecuteNonQuery(DbCommand command)
        {
            return command.ExecuteNonQuery();
        }

        public DbDataReader ExecuteReader(DbCommand command)
        {
            return command.ExecuteReader();
        }

        /// <summary>The first column of the first row; null or DBNull gives default(T).</summary>
        public T ExecuteScalar<T>(DbCommand command)
        {
            object value = command.ExecuteScalar();
            if (value == null || value == DBNull.Value)
            {
                return default(T);
            }
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type);
        }

        private static DbType ToDbType(SqlDbType type)
        {
            switch (type)
            {
                case SqlDbType.UniqueIdentifier: return DbType.Guid;
                case SqlDbType.Bit: return DbType.Boolean;
                case SqlDbType.TinyInt: return DbType.Byte;
                case SqlDbType.SmallInt: return DbType.Int16;
                case SqlDbType.Int: return DbType.Int32;
                case SqlDbType.BigInt: return DbType.Int64;
                case SqlDbType.Decimal: case SqlDbType.Money: return DbType.Decimal;
                case SqlDbType.Float: return DbType.Double;
                case SqlDbType.Real: return DbType.Single;
                case SqlDbType.DateTime: case SqlDbType.SmallDateTime: case SqlDbType.Date: return DbType.DateTime;
                case SqlDbType.VarBinary: case SqlDbType.Image: case SqlDbType.Binary: return DbType.Binary;
                default: return DbType.String;
            }
        }
    }
}
