/*
 * Declares the contract for pulling replication changes, together with the state that travels with
 * one retrieval. It also declares two small parameter holders, one for sync-task SQL and one for
 * per-object requests. IReplicationDataRetriever combines change retrieval, purge and per-table
 * lookups. It also has many settable properties that carry sync anchors, dates, queue status and
 * retry flags across calls on one instance. Because many of those properties are nullable, an
 * implementation can tell a value never set from one set to its default.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml;
using System.Runtime.Serialization.Formatters.Binary;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Prm.BusinessObject;

using Neo.Core;

using log4net;
using ApplicationServer.Interfaces;
using cyviRix.Framework;
namespace cyviRix.Framework.Replication
{
    using ApplicationServer = global::ApplicationServer;

    #region IReplicationDataRetriever

    public interface IReplicationDataRetriever
    {
        #region Methods
        /// <summary>
        /// This overload takes one database context, an object uid and a logger. The next one takes
        /// a server pair, a filter column with a list of values, and a caller-supplied list of
        /// cache table values.
        /// </summary>
        void GetChanges(IDBContext dbContext, Guid cacheMachineUid, bool isUpload, string tableName, Guid objectUid
            , bool syncInitialized, DateTime lastSyncDate, long lastSyncReceivedAnchor, string objectDetailXML, ILog logger);

        void GetChanges(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, string tableName
            , string filterbyColumn, List<object> objectValues, bool syncInitialized
            , DateTime lastSyncDate, long lastSyncReceivedAnchor, string updateFilter
            , List<ApplicationServer.Interfaces.ICacheTableValues> ctvsResults);

        void Purge(PRMServerPairContext servers, Guid cacheMachineUid, string tableName, Guid objectUid);

        /// <summary>
        /// maxRowToFetchFromSql is passed by ref, so the caller must initialize it, and an
        /// implementation may change it alongside the int result.
        /// </summary>
        int MaxRows( string tableName, int sequence, ref int maxRowToFetchFromSql );
        string KeyColumn( string tableName );
        string SelectByColumn(string tableName);
        bool IsAdminTable(Guid cacheMachineUid, string tableName);
        bool IsNonAdminTable(string tableName);
        bool IsReplicateEverything(Guid cacheMachineUid);
        bool IsValidDate(DateTime date);
        DateTime? GetLastExternalSyncDate(string tableName);
        DateTime? ExternalSyncDate(string tableName);
        #endregion Methods

        #region Properties
        IDBContext Context { get; }
        ILog Logger { get; }
        PRMReplicationUtil ReplicationUtil { get; }
        IReplicationDBInfo DBInfo { get; }
        /// <summary>
        /// Context, Logger, ReplicationUtil and DBInfo above are read-only, but these properties
        /// are settable, so state can be placed on the retriever between calls.
        /// </summary>
        string RootTable { get; set; }
        Guid RootUid { get; set; }
        DateTime? LastSyncDate { get; set; }
        bool SyncInitialized { get; set; }
        long LastSyncReceivedAnchor { get; set; }
        PRMServerPairContext Servers { get; set; }
        string ErrorMessage { get; set; }
        Guid ReplicationQueueUid { get; set; }
        ReplicationQueueStatus StatusToPostIfFails { get; set; }
        PRMServerContext MasterServer { get; set; }
        DateTime ExpiredDate { get; set; }
        bool? RetrieveDataForRetryOnError { get; set; }
        DateTime? ProcessStartDateTime { get; set; }
        long? ProcessSyncReceivedAnchor { get; set; }
        Dictionary<string, long> ProcessSyncReceivedAnchors { get; set; }
        bool? OverrideReplicatedInfo { get; set; }
        bool? IsGlobalReplicationDone { get; set; }
        /// <summary>
        /// These _RawAttachment values sit beside the general LastSyncDate and
        /// LastSyncReceivedAnchor, so a separate date and anchor can be kept for them.
        /// </summary>
        bool? IsNewSyncReceivedAnchor_RawAttachmentInit { get; set; }
        DateTime? LastSyncDate_RawAttachment { get; set; }
        long? LastSyncReceivedAnchor_RawAttachment { get; set; }
        long? NewSyncReceivedAnchor_RawAttachment { get; set; }
        XmlDocument ObjectDetailDocument { get; set; }
        XmlDocument ForcedRelationshipDocument { get; }
        bool SkipCreateConflictMessage { get; set; }

        /// <summary>
        /// Typed as object, so callers must cast it to the type they expect.
        /// </summary>
        object LastCopiedObject { get; set; }
        long? LastCopiedObjectSyncReceivedAnchor { get; set; }
        DateTime? LastCopiedObjectModifiedDate { get; set; }
        DateTime? LastExternalSyncDate { get; set; }

        string OverrideQueryHintXML { get; }
        #endregion Properties
    }
    #endregion IReplicationDataRetriever

    #region IReplicationDataViaSyncTaskParameterData

    /// <summary>
    /// Holds a SQL string with its SqlParameter array, plus the table and key column it applies to;
    /// the parameter array is replaced as a whole through its setter.
    /// </summary>
    public interface IReplicationDataViaSyncTaskParameterData
    {
        string TableName { get; set; }
        string KeyColumn { get; set; }
        string Sql { get; set; }
        SqlParameter[] Parameters { get; set; }    
    }
    #endregion IReplicationDataViaSyncTaskParameterData


    #region IReplicationObjectParameterData
    /// <summary>
    /// Every member is both settable and gettable, so this works as a plain carrier of one object's
    /// table, column, uid, server pair, direction, expiry and anchors.
    /// </summary>
    public interface IReplicationObjectParameterData
    {
        string TableName { set; get; }
        string ColumnName { set; get; }
        Guid ObjectUid { set; get; }
        PRMServerPairContext Servers { set; get; }
        bool IsUpload { set; get; }
        DateTime ExpiredDate { set; get; }
        long LastSyncReceivedAnchor { set; get; }
        long NewSyncReceivedAnchor { set; get; }
    }
	#endregion
}
