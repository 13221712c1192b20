/*
 * Declares the contract for reading database schema and replication rule configuration. It covers
 * foreign keys in both directions, primary keys, columns with their SQL types, and lookups over
 * XML table elements. It also exposes the XML documents and table lists that hold the replication
 * rules. For the key queries, results reach the caller through parameters rather than return
 * values.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml;

namespace cyviRix.Framework.Replication
{
    #region IReplicationDBInfo

    public interface IReplicationDBInfo
	{
		/// <summary>
		/// Returns nothing, so results can only reach the caller through the three lists the caller
		/// allocates and passes in.
		/// </summary>
		void GetForeignKeys( string table, List<string> fkColumns, List<string> pkTables, List<string> pkColumns );
		void GetForeignKeysToMe( string tableName, List<string> fkTables, List<string> fkColumns );
		string[] GetPrimaryKey( string table );
		string[] GetColumns( string table );
		bool TableExists( string table );
        /// <summary>
        /// Every out value must be assigned before an implementation returns, so the caller
        /// receives all four even when it only uses the type.
        /// </summary>
        void GetColumnInfo(string table, string column, out SqlDbType sqlType, out int size, out int precision, out int scale);

        string GetColumnsForSelectStatement(string table, bool keysOnly);
		string GetColumnsForSelectStatement(string table, string sTablePrefix, bool keysOnly);
		List<string> GetSelfReferences( string table );
        void GetForeignKeysToMe(string tableName, List<string> fkTables, List<string> fkColumns, bool checkBrokenRelations);

        string ReferencingTableName( XmlElement tableElement );
        string ReferencingColumnName( XmlElement tableElement );
        string ReferencedTableName( XmlElement tableElement );
        string ReferencedColumnName( XmlElement tableElement );
        string EnsureExternalID( XmlElement tableElement );
        bool SelfReferencing( XmlElement tableElement );

        XmlDocument RuleConfigDocument { get; }
		/// <summary>
		/// Unlike GetForeignKeys, the three arrays are out parameters, so the implementation
		/// allocates them rather than the caller.
		/// </summary>
		void GetParentKeys( string tableName, out string[] fkColumns, out string[] pkTables, out string[] pkColumns );
        void GetSelectByColumn(string tableName, out string selectBy);
        List<string> NonAdminTables { get; }
        XmlDocument ReplicatedTablesDocument { get; }
        Dictionary<string , string  > TransferDirections { get; }
        /// <summary>
        /// Both referencing names are passed by ref, so they must be initialized before the call
        /// and may hold different values after it; the bool comes back alongside them.
        /// </summary>
        bool GetUpcastToParentTable( string parentTableName, ref string referencingTableName, ref string referencingColumnName );
        bool HasContentSizeLimit( string tableName );
        bool HasContentSizeLimit( string tableName, string columnName );
        /// <summary>
        /// HasContentSizeLimit has three overloads: by table, by table and column, and by a full
        /// referencing-to-referenced column pair.
        /// </summary>
        bool HasContentSizeLimit( string referencingTableName, string referencingColumnName, string referencedTableName, string referencedColumnName );
        bool HasContentSizeLimitByReferenced( string tableName, string columnName );
        AttachmentContentSizeLimit GetContentSizeLimit( string tableName, string columnName );
        AttachmentContentSizeLimit GetContentSizeLimitByReferenced( string tableName, string columnName );
        bool HasForcedRelationship( string referencingTableName, string referencingColumnName, string referencedTableName, string referencedColumnName );

        XmlDocument ReplicationJoinContextXml { get; }
        bool HasDownloadAttribute(string tableName);
        bool HasUploadAttribute(string tableName);
    }
    #endregion IReplicationDBInfo
}
