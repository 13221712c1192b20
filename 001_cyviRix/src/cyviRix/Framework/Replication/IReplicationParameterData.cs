/*
 * Declares the parameter shapes used for replication. The base shape carries machine, table,
 * object, anchor, date and version values, and a save variant adds delete or merge info and cache
 * table results. A relation shape names a foreign key column and the primary key column it refers
 * to. PackageDataSet and UnpackDataSet convert between a DataSet and PrmDataSetSerializer.
 */
using System;
using System.Collections.Generic;
using System.Data;

using cyviRix.Framework.Context;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Prm.BusinessObject;
namespace cyviRix.Framework.Replication
{
    using ApplicationServer = global::ApplicationServer;

    #region IReplicationParameterData

    public interface IReplicationParameterData
    {
        Guid CacheMachineUid { get; set; }
        bool IsUpload { get; set; }
        string TableName { get; set; }
        Guid ObjectUid { get; set; }
        string KeyValues { get; set; }
        Guid LastCopiedObjectUid { get; set; }
        bool SyncInitialized { get; set; }
        long LastSyncReceivedAnchor { get; set; }
        long NewSyncReceivedAnchor { get; set; }
        DateTime LastSyncDate { get; set; }
        DateTime SyncDate { get; set; }
        PRMServerContext MasterServer { get; set; }

        string BusinessObjectVersion { get; set; }
        string FrameworkVersion { get; set; } 
        string PRMDBVersion { get; set; }

        PrmDataSetSerializer PackageDataSet(DataSet ds);
        DataSet UnpackDataSet(PrmDataSetSerializer dss);
    }
    #endregion	// IReplicationParameterData

    #region IReplicationSaveParameterData

    /// <summary>
    /// Extends IReplicationParameterData, so a save request also carries every base member;
    /// IsSyncInitialized is nullable, unlike the base SyncInitialized.
    /// </summary>
    public interface IReplicationSaveParameterData : IReplicationParameterData
    {
        string DeleteOrMergeInfo { get; set; }
        List<ApplicationServer.Interfaces.ICacheTableValues> CTVSResults { get; set; }
        bool? IsSyncInitialized { get; set; }
    }
    #endregion	// IReplicationSaveParameterData

    #region IReplicationRelation

    /// <summary>
    /// Only the three attachment members are settable; the key table and column names and KeyValues
    /// are read-only.
    /// </summary>
    public interface IReplicationRelation
    {
        string FKTableName { get; }
        string FKColumn { get; }
        string PKTableName { get; }
        string PKColumn { get; }
        List<object> KeyValues { get; }
        bool? ThrottleAttachments { get; set; }
        string AttachmentContentColumn { get; set; }
        int AttachmentContentLimit { get; set; }
    }
    #endregion	// IReplicationRelation
}
