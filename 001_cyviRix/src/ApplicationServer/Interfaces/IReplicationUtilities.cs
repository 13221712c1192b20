/*
 * Declares a WCF contract in which most operations take the database context and the calling
 * machine's name, and many also take the machine's Guid. Results return as return values, as out
 * or ref parameters carried in the reply, or as XML strings. Overloaded or near-named methods are
 * published under explicit names, so every operation's wire name stays unique.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Replication;
using cyviRix.Prm.BusinessObject;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// The replication service of a master server, which cache servers call over WCF (and the master runs
    /// in-process): version checks, cache machine set-up, replication queue jobs, saving and reading replicated
    /// rows, purge and maintenance files.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IReplicationUtilities
    {
        [OperationContract] string GetContractVersion(string contractVersionXML);
        /// <summary>
        /// The result comes back only through the out resultXML.
        /// </summary>
        [OperationContract] void VersionCheck(string versionCheckXML, string upgradeXML, string product, string component, out string resultXML);
        /// <summary>
        /// Overloads VersionCheck, and WCF needs a unique operation name per contract, so clients
        /// see this one as VersionCheckOfDatabase.
        /// </summary>
        [OperationContract(Name = "VersionCheckOfDatabase")] void VersionCheck(IDBContext dbContext, out string upgradeXML);
        /// <summary>
        /// UpgradeXML is ref: the caller's value is sent, and the service's value replaces it in
        /// the reply. checkSCTEnabled may be null.
        /// </summary>
        [OperationContract] void DoVersionCheck(IDBContext dbContext, string machineName, bool? checkSCTEnabled, string BusinessObjectVersion, string FrameworkVersion, string PRMDBVersion, ref string UpgradeXML);
        [OperationContract] bool IsReplicatedDB(IDBContext dbContext, string machineName);
        [OperationContract] bool ValidateCacheMachineConfig(IDBContext dbContext, string machineName, string cacheMachineConfig, out string errorMsg);
        [OperationContract] Guid GetCacheMachineUid(IDBContext dbContext, string machineName, string Url);
        /// <summary>
        /// Returns both the uid and the machine's XML in one call, whereas GetCacheMachineUid
        /// returns only a uid for a name and Url.
        /// </summary>
        [OperationContract] void GetCacheMachineXML(IDBContext dbContext, string machineName, out Guid cacheMachineUid, out string cacheMachineXML);
        [OperationContract] string GetCacheMachineReferenced(IDBContext dbContext, string machineName, Guid cacheMachineUid, string objectToRetrieveXML);
        [OperationContract] bool IsDownloadEnabled(IDBContext dbContext, string machineName, Guid cacheMachineUid);
        [OperationContract] bool GetReplicationInterval(IDBContext dbContext, string machineName, out int replicationSchedulingTimer);
        /// <summary>
        /// The override state and its queue uid are nullable, so a reply may carry a mode with
        /// neither.
        /// </summary>
        [OperationContract] void GetReplicationMode(IDBContext dbContext, string machineName, out ListCacheMachineBase.ReplicationModes replicationMode, out ReplicationProcessState? overrideProcessState, out Guid? overrideProcessStateQueueUid);
        [OperationContract] void DeleteOverrideProcessStateQueue(IDBContext dbContext, string machineName, Guid overrideProcessStateQueueUid);
        [OperationContract] bool GetCreateConflictMessageSetting(IDBContext dbContext, string machineName, out bool createConflictMessage);
        [OperationContract] void GetChangeTrackingSetting(IDBContext dbContext, bool mustThrow, out int retentionPeriod, out string tableToDisableSqlChangeTrackingXML);
        [OperationContract] void LoadSqlChangeTrackingSetting(IDBContext dbContext, string machineName, out int retentionPeriod, out string tableToDisableSqlChangeTrackingXML);
        /// <summary>
        /// saveIfNotExist goes with the request; the reply carries a start date and sync versions
        /// keyed by string.
        /// </summary>
        [OperationContract] void GetProcessStartUpInfo(IDBContext dbContext, string machineName, bool saveIfNotExist, out DateTime processStartUpDateTime, out Dictionary<string, long> processStartUpSyncVersions);
        [OperationContract] void DeleteProcessStartUpInfo(IDBContext dbContext, string machineName);
        [OperationContract] void DeleteSTSReconfigInfo(IDBContext dbContext, string machineName, Guid cacheMachineUid);
        [OperationContract] string MaxRowsToRetry(IDBContext dbContext, string machineName);
        [OperationContract] void InitReplicationQueue(IDBContext dbContext, string machineName, Guid cacheMachineUid, bool isUpload, out string response);
        /// <summary>
        /// One call returns a bool and fills every out value describing a job: queue uid, action,
        /// status, table, the last copied object with its anchor and date, sync state and dates,
        /// and detail and delete-or-merge XML.
        /// </summary>
        [OperationContract] bool LoadJobs(IDBContext dbContext, string machineName, Guid cacheMachineUid, bool isGlobalReplicationComplete, out Guid replicationQueueUid, out ReplicationQueueAction jobAction, out ReplicationQueueStatus jobStatus, out string tableName, out object lastCopiedObject, out long? lastCopiedObjectSyncReceivedAnchor, out DateTime? lastCopiedObjectModifiedDate, out bool syncInitialized, out DateTime lastSyncDate, out DateTime lastExternalSyncDate, out long lastSyncReceivedAnchor, out string objectDetailXML, out string deleteOrMergeXML);
        /// <summary>
        /// Takes back the same kinds of values LoadJobs hands out, keyed by replicationQueueUid,
        /// and returns a string; the nullable ones may be left null.
        /// </summary>
        [OperationContract] string RecordReplication(IDBContext dbContext, string machineName, bool isUpload, Guid replicationQueueUid, DateTime syncDate, object lastCopiedObject, ReplicationQueueStatus status, string deletedItems, string failedToCommitItems, string updateFilters, string description, long syncReceivedAnchor, DateTime? externalSyncDate, long? lastCopiedObjectSyncReceivedAnchor, DateTime? lastCopiedObjectModifiedDate, bool? hasErrorDescription);
        [OperationContract] void MarkGlobalReplicationDone(IDBContext dbContext, string machineName, Guid cacheMachineUid);
        /// <summary>
        /// Unlike most operations, this one takes an array of contexts instead of a database
        /// context and machine name.
        /// </summary>
        [OperationContract] void UpdateInitialReplicationStatus(Guid cacheMachineUid, IContext[] context);
        /// <summary>
        /// Sends rows to save as ICacheTableValues together with delete-or-merge and lock data. It
        /// returns a bool plus tryAgain, an exception, XML for failed commits, deleted item uids
        /// and committed table names. Out values reach the caller only when the call returns
        /// normally; a fault throws instead.
        /// </summary>
        [OperationContract] bool SaveChanges(IDBContext dbContext, string machineName, Guid cacheMachineUid, bool isUpload, string tableName, Guid objectUid, bool isSyncInitialized, long lastSyncReceivedAnchor, string masterServerName, IContext masterServer, List<ICacheTableValues> ctvsToProcess, string deleteOrMergeInfo, string lockObjectInfo, bool skipCreateConflictMessage, SqlQueryOptimize? queryOptimizeOption, string overrideQueryHintXML, out bool tryAgain, out Exception exception, out string failedToCommitXML, out List<Guid> deletedItems, out List<string> commitedTables);
        /// <summary>
        /// ctvsToProcess is ref, so the list that was sent is replaced by the one in the reply.
        /// </summary>
        [OperationContract] bool PopulateExternalIDs(IDBContext dbContext, string machineName, ref List<ICacheTableValues> ctvsToProcess, out string externalIdXML);
        /// <summary>
        /// Failures come back as XML in failedToCommitXML.
        /// </summary>
        [OperationContract] void ApplyDeleteOrMerge(IDBContext dbContext, string machineName, Guid cacheMachineUid, bool isUpload, string deleteOrMergeXML, List<Guid> deletedQueueItems, out string failedToCommitXML);
        [OperationContract] void UnlockObject(IDBContext dbContext, string machineName, Guid cacheMachineUid, bool isUpload, string lockObjectInfo);
        [OperationContract] void AddToFilter(IDBContext dbContext, string machineName, Guid cacheMachineUid, string tableName, Guid objectUid, DateTime syncDate, DateTime expiredDate, long syncVersion);
        [OperationContract] string GetObjectXML(IDBContext dbContext, string machineName, Guid cacheMachineUid, string objectToRetrieveXML);
        [OperationContract] string GetObjectByFilterXML(IDBContext dbContext, string machineName, Guid cacheMachineUid, string objectToRetrieveXML);
        [OperationContract] string GetReferencedKeyValue(IDBContext dbContext, string machineName, Guid cacheMachineUid, string tableName, string columnName, object objectValue, long lastSyncReceivedAnchor);
        [OperationContract] string LoadMergeItemXml(IDBContext dbContext, string machineName, Guid cacheMachineUid, string tableName, object objectValue);
        /// <summary>
        /// Differs from LoadMergeItemXml by letter case and an added queue type; the explicit name
        /// LoadMergeItemXMLOfQueueType keeps it apart on the wire.
        /// </summary>
        [OperationContract(Name = "LoadMergeItemXMLOfQueueType")] string LoadMergeItemXML(IDBContext dbContext, string machineName, Guid cacheMachineUid, int replicationQueueType, string tableName, object objectValue);
        [OperationContract] string LoadMigrationXml(IDBContext dbContext, string machineName, Guid cacheMachineUid);
        [OperationContract] string GetPatients(IDBContext dbContext, string machineName, Guid cacheMachineUid);
        /// <summary>
        /// Also takes an array of contexts; it returns a string and gives the patients to purge as
        /// XML through an out value.
        /// </summary>
        [OperationContract] string PurgePatient(string patients, IContext[] contexts, out string patientsToPurgeXML);
        [OperationContract] void LoadMaintenanceTaskStartTime(IDBContext dbContext, string machineName, Guid cacheMachineUid, out DateTime? startTime);
        [OperationContract] void LoadMaintenanceTaskSetting(IDBContext dbContext, string machineName, Guid cacheMachineUid, out string maxCompressedFileSize, out string downloadProcessor, out string downloadTableConfig);
        /// <summary>
        /// Returns both the file name and its data through out values.
        /// </summary>
        [OperationContract] void ExportData(IDBContext dbContext, string machineName, Guid cacheMachineUid, string downloadTableConfig, int zipFileSize, string downloadProcessor, out string fileToDownload, out string data);
        [OperationContract] void LoadFile(IDBContext dbContext, string machineName, Guid cacheMachineUid, string fileName, out string data);
        [OperationContract] void DeleteFile(IDBContext dbContext, string machineName, Guid cacheMachineUid, string fileName);
    }
}
