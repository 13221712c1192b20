/*
 * Keeps the replication service's per-machine state in ReplicationSettings rows and runs the
 * database-side steps. Nearly every public method goes through four helpers. ReadSetting,
 * WriteSetting and DeleteSetting find a row by name, and optionally by cache machine uid, inside a
 * task scope and a fresh object context; RunProcedure calls a stored procedure the same way.
 * Settings that differ by direction get ".Upload" or ".Download" appended to their name.
 * Maintenance downloads pass files through a per-machine folder under the temp path: the export
 * writes parts there, SaveFile and LoadFile move them as base64, ExtractFile joins them and
 * ImportData loads them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Service;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;
using Neo.Database;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// The replication service's settings (kept as ReplicationSettings rows: Name, the cache machine in GuidValue,
    /// the value in BoolValue, IntegerValue or XMLValue), its object locks, its maintenance files (in the
    /// Replication_Download folder), and the calls that only the database can answer (stored procedures).
    /// </summary>
    public partial class ReplicationUtilities
    {
        /// <summary>
        /// Row names of ReplicationSettings; CacheMachineXMLSetting is stored with a direction
        /// suffix, and the lock row name is built in LockSetting.
        /// </summary>
        private const string ReplicationModeSetting = "Replication.ReplicationMode";
        private const string OverrideProcessStateSetting = "Replication.OverrideProcessState";
        private const string SchedulingTimerSetting = "Replication.SchedulingTimer";
        private const string CreateConflictMessageSetting = "Replication.CreateConflictMessage";
        private const string SqlChangeTrackingSetting = "Replication.SqlChangeTracking";
        private const string MaxRowsToRetrySetting = "Replication.MaxRowsToRetry";
        private const string MaintenanceTaskSetting = "Replication.MaintenanceTask";
        private const string DownloadFileInfoSetting = "Replication.DownloadFileInfo";
        private const string CacheMachineXMLSetting = "Replication.CacheMachineXML";
        private const string CommonDBVersionSetting = "Replication.CommonDB_Version";
        private const string FDBVersionSetting = "Replication.FDBVersion";

        /// <summary>The replication log of this machine.</summary>
        protected ILog Logger
        {
            // The logger is created on first access and then reused; its name includes the machine
            // name, e.g. "Replication.HOST1".
            get { return _replicationLogger ?? (_replicationLogger = Logging.GetLogger("Replication." + Environment.MachineName)); }
        }

        /// <summary>
        /// Only drops the references to the server pair and to _ru; nothing is closed here.
        /// </summary>
        public void Dispose()
        {
            _servers = null;
            _ru = null;
        }

        /// <summary>This server's service contract version, for the caller to compare with its own.</summary>
        public string GetContractVersion(string contractVersionXML)
        {
            // The Version attribute holds the assembly version of the interface's assembly; the
            // argument is not read.
            return new XElement("ContractVersion", new XAttribute("Version", typeof(IReplicationUtilities).Assembly.GetName().Version)).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Checks a caller's version (the Version attribute of versionCheckXML) against this server's; a different
        /// version throws ReplicationVersionCheckException with the upgrade instructions, if any, as its message.
        /// Implemented explicitly: inside the class VersionCheck names the version comparer.
        /// </summary>
        void IReplicationUtilities.VersionCheck(string versionCheckXML, string upgradeXML, string product, string component, out string resultXML)
        {
            // The upgrade XML comes back unchanged when the versions agree.
            resultXML = upgradeXML;
            // An empty check XML, or one without a Version attribute, leaves callerVersion null or
            // empty, which skips the comparison entirely.
            string callerVersion = string.IsNullOrEmpty(versionCheckXML) ? null : XmlUtil.GetAttributeValue(XmlUtil.SafeLoadXml(versionCheckXML).DocumentElement, "Version", string.Empty);
            string serverVersion = typeof(IReplicationUtilities).Assembly.GetName().Version.ToString();
            // Versions compare as exact strings, so equal versions written in different formats
            // still mismatch.
            if (!string.IsNullOrEmpty(callerVersion) && callerVersion != serverVersion)
            {
                string error = string.Format("Unable to replicate - {0} {1} version mismatch Server:{2} Client:{3}", product, component, serverVersion, callerVersion);
                // When there are upgrade instructions, they become the message and the mismatch
                // text goes into the inner exception; otherwise the mismatch text is the message.
                throw string.IsNullOrEmpty(upgradeXML) ? new ReplicationVersionCheckException(error) : new ReplicationVersionCheckException(upgradeXML, new ReplicationVersionCheckException(error));
            }
        }

        /// <summary>
        /// This server's versions for a caller to compare with its own: the business object, framework and database
        /// (of dbContext) versions as &lt;VersionCheck BusinessObject="" Framework="" Database=""/&gt;.
        /// </summary>
        void IReplicationUtilities.VersionCheck(IDBContext dbContext, out string upgradeXML)
        {
            ServerRuntimeContext context = ServerRuntimeContext.CurrentRuntimeContext;
            if (context == null)
            {
                throw new ApplicationException("Failed to get server runtime context in Replication VersionCheck");
            }
            // A missing assembly or database version gives an empty attribute instead of failing.
            upgradeXML = new XElement("VersionCheck",
                new XAttribute("BusinessObject", context.GetAssemblyVersion("cyviRix.Prm.BusinessObject.dll") ?? string.Empty),
                new XAttribute("Framework", context.GetAssemblyVersion("Framework.dll") ?? string.Empty),
                new XAttribute("Database", context.GetPRMDBVersion(dbContext) ?? string.Empty)).ToString(SaveOptions.DisableFormatting);
        }

        public void GetCacheMachineXML(IDBContext dbContext, string machineName, out Guid cacheMachineUid, out string cacheMachineXML)
        {
            cacheMachineUid = GetCacheMachineUid(dbContext, machineName, null);
            cacheMachineXML = LoadCacheMachineConfiguration(dbContext, machineName, cacheMachineUid);
        }

        /// <summary>Keeps the cache machine configuration the master sent, for the direction it was read for.</summary>
        public void SaveCacheMachineXML(IDBContext dbContext, string machineName, bool isUpload, string cacheMachineXML)
        {
            // The row is stored without a cache machine uid, so it is shared by name and
            // direction, e.g. "Replication.CacheMachineXML.Upload". machineName only labels the
            // task.
            WriteSetting(dbContext, machineName, "SaveCacheMachineXML", CacheMachineXMLSetting + Direction(isUpload), null, s => s.XMLValue = cacheMachineXML);
        }

        public bool IsDownloadEnabled(IDBContext dbContext, string machineName, Guid cacheMachineUid)
        {
            // A machine without a mode row defaults to ReplicateEverything, so download stays
            // enabled unless the mode is exactly DisableDownload.
            return ReadSetting(dbContext, machineName, "IsDownloadEnabled", ReplicationModeSetting, cacheMachineUid, s => s.IntegerValue, (int)ListCacheMachineBase.ReplicationModes.ReplicateEverything)
                != (int)ListCacheMachineBase.ReplicationModes.DisableDownload;
        }

        /// <summary>The machine's replication mode, and a process state queued to run next in place of the scheduled one.</summary>
        public void GetReplicationMode(IDBContext dbContext, string machineName, out ListCacheMachineBase.ReplicationModes replicationMode, out ReplicationProcessState? overrideProcessState, out Guid? overrideProcessStateQueueUid)
        {
            Guid cacheMachineUid = GetCacheMachineUid(dbContext, machineName, null);
            // Uses the same default as IsDownloadEnabled when no mode row exists.
            replicationMode = (ListCacheMachineBase.ReplicationModes)ReadSetting(dbContext, machineName, "GetReplicationMode", ReplicationModeSetting, cacheMachineUid, s => s.IntegerValue, (int)ListCacheMachineBase.ReplicationModes.ReplicateEverything);
            // The queued override is XML with State and QueueUid attributes; a missing row or
            // empty XML means there is no override.
            XElement queued = ReadSetting(dbContext, machineName, "GetReplicationMode", OverrideProcessStateSetting, cacheMachineUid, s => string.IsNullOrEmpty(s.XMLValue) ? null : XElement.Parse(s.XMLValue), null);
            // Enum.Parse throws when State names no ReplicationProcessState, and the Guid cast
            // throws when QueueUid is absent.
            overrideProcessState = queued == null ? (ReplicationProcessState?)null : (ReplicationProcessState)Enum.Parse(typeof(ReplicationProcessState), (string)queued.Attribute("State"));
            overrideProcessStateQueueUid = queued == null ? (Guid?)null : (Guid)queued.Attribute("QueueUid");
        }

        public void DeleteOverrideProcessStateQueue(IDBContext dbContext, string machineName, Guid overrideProcessStateQueueUid)
        {
            Guid cacheMachineUid = GetCacheMachineUid(dbContext, machineName, null);
            using (new TaskManagerUsing(new TaskBase(GetType(), "DeleteOverrideProcessStateQueue", dbContext, machineName), true))
            using (ObjectContext oc = dbContext.GetObjectContext(GetType().ToString(), true))
            {
                ReplicationSettings setting = FindSetting(oc, OverrideProcessStateSetting, cacheMachineUid);
                // Deletes only while the stored QueueUid still matches, so an override queued
                // after the caller read its own stays in place.
                if (setting != null && !string.IsNullOrEmpty(setting.XMLValue) && (Guid)XElement.Parse(setting.XMLValue).Attribute("QueueUid") == overrideProcessStateQueueUid)
                {
                    setting.Delete();
                    oc.SaveChanges(true);
                }
            }
        }

        /// <summary>The seconds between replication runs; false when no interval is set for the machine.</summary>
        public bool GetReplicationInterval(IDBContext dbContext, string machineName, out int replicationSchedulingTimer)
        {
            // The cast to int? only separates a missing row from a stored value: no row gives -1
            // and false.
            int? seconds = ReadSetting(dbContext, machineName, "GetReplicationInterval", SchedulingTimerSetting, GetCacheMachineUid(dbContext, machineName, null), s => (int?)s.IntegerValue, null);
            replicationSchedulingTimer = seconds ?? -1;
            return seconds.HasValue;
        }

        public bool GetCreateConflictMessageSetting(IDBContext dbContext, string machineName, out bool createConflictMessage)
        {
            // Read without a machine uid, so the first row with this name serves every machine; no
            // row gives false and returns false.
            bool? create = ReadSetting(dbContext, machineName, "GetCreateConflictMessageSetting", CreateConflictMessageSetting, null, s => (bool?)s.BoolValue, null);
            createConflictMessage = create ?? false;
            return create.HasValue;
        }

        /// <summary>Days SQL change tracking keeps changes, and the tables it must stay off for; mustThrow: a missing setting is an error.</summary>
        public void GetChangeTrackingSetting(IDBContext dbContext, bool mustThrow, out int retentionPeriod, out string tableToDisableSqlChangeTrackingXML)
        {
            // Always read under this process's machine name and without a cache machine uid.
            Tuple<int, string> setting = ReadSetting(dbContext, Environment.MachineName, "GetChangeTrackingSetting", SqlChangeTrackingSetting, null, s => Tuple.Create(s.IntegerValue, s.XMLValue), null);
            if (setting == null && mustThrow)
            {
                throw new ApplicationException("The setting " + SqlChangeTrackingSetting + " is missing.");
            }
            // Without a row, the retention defaults to 2 and no table is excluded.
            retentionPeriod = setting?.Item1 ?? 2;
            tableToDisableSqlChangeTrackingXML = setting?.Item2 ?? "<tables/>";
        }

        public void LoadSqlChangeTrackingSetting(IDBContext dbContext, string machineName, out int retentionPeriod, out string tableToDisableSqlChangeTrackingXML)
        {
            GetChangeTrackingSetting(dbContext, false, out retentionPeriod, out tableToDisableSqlChangeTrackingXML);
        }

        /// <summary>Turns SQL change tracking on with the master's retention, but off for the tables the setting lists.</summary>
        public void EnableSqlChangeTrackingWithOverrideSetting(IDBContext dbContext, string machineName, bool onCacheMachine, int retentionPeriod, string tableToDisableSqlChangeTrackingXML)
        {
            // A null table list is sent as DBNull, so the procedure receives SQL NULL.
            RunProcedure(dbContext, machineName, "EnableSqlChangeTrackingWithOverrideSetting", "Replication_EnableSqlChangeTracking", false,
                "@onCacheMachine", onCacheMachine, "@retentionPeriod", retentionPeriod, "@tableToDisableXML", tableToDisableSqlChangeTrackingXML ?? (object)DBNull.Value);
        }

        /// <summary>The rows per attempt by table and attempt ("tables/MaxRows[@Sequence]"), as XML.</summary>
        public string MaxRowsToRetry(IDBContext dbContext, string machineName)
        {
            // A missing row and a null XMLValue both give an empty tables root.
            return ReadSetting(dbContext, machineName, "MaxRowsToRetry", MaxRowsToRetrySetting, null, s => s.XMLValue, null) ?? "<tables/>";
        }

        public void MarkGlobalReplicationDone(IDBContext dbContext, string machineName, Guid cacheMachineUid)
        {
            // The row is created if it is absent, and its BoolValue is set to true.
            WriteSetting(dbContext, machineName, "MarkGlobalReplicationDone", ReplicationConstants._GlobalReplicationComplete, cacheMachineUid, s => s.BoolValue = true);
        }

        public string LoadMergeItemXML(IDBContext dbContext, string machineName, Guid cacheMachineUid, int replicationQueueType, string tableName, object objectValue)
        {
            // An empty table name and a null object value become DBNull; a result that isn't a
            // string comes back as null.
            return RunProcedure(dbContext, machineName, "LoadMergeItemXML", "Replication_LoadMergeItemXML", true, "@cacheMachineUid", cacheMachineUid, "@replicationQueueType", replicationQueueType,
                "@tableName", string.IsNullOrEmpty(tableName) ? DBNull.Value : (object)tableName, "@objectUid", objectValue ?? DBNull.Value) as string;
        }

        #region Object locks

        /// <summary>Locks the objects a save is about to change, keeping their list until the save is done.</summary>
        protected void LockObject(IDBContext dbContext, string machineName, Guid cacheMachineUid, bool isUpload, string lockObjectInfo, ILog logger)
        {
            // Empty lock info skips both the log entry and the write.
            if (string.IsNullOrEmpty(lockObjectInfo))
            {
                return;
            }
            Logging.LogMessage(logger, string.Format("Lock objects ({0}): {1}", Direction(isUpload), lockObjectInfo));
            // Replaces any earlier lock list for this machine and direction instead of merging
            // with it.
            SaveLockObject(dbContext, machineName, cacheMachineUid, isUpload, lockObjectInfo);
        }

        public void SaveLockObject(IDBContext dbContext, string machineName, Guid cacheMachineUid, bool isUpload, string lockObjectXml)
        {
            WriteSetting(dbContext, machineName, "SaveLockObject", LockSetting(isUpload), cacheMachineUid, s => s.XMLValue = lockObjectXml);
        }

        public string LoadLockObject(IDBContext dbContext, string machineName, Guid cacheMachineUid, bool isUpload)
        {
            // A missing lock row reads as an empty string, which UnlockObject treats as nothing
            // locked.
            return ReadSetting(dbContext, machineName, "LoadLockObject", LockSetting(isUpload), cacheMachineUid, s => s.XMLValue, string.Empty);
        }

        public void DeleteLockObject(IDBContext dbContext, string machineName, Guid cacheMachineUid, bool isUpload)
        {
            DeleteSetting(dbContext, machineName, "DeleteLockObject", LockSetting(isUpload), cacheMachineUid);
        }

        /// <summary>Releases the objects lockObjectInfo lists; the lock goes when none is left.</summary>
        public void UnlockObject(IDBContext dbContext, string machineName, Guid cacheMachineUid, bool isUpload, string lockObjectInfo)
        {
            string locked = LoadLockObject(dbContext, machineName, cacheMachineUid, isUpload);
            // The whole lock row is dropped when there is no stored lock, no release list, or a
            // release of exactly the stored text.
            if (string.IsNullOrEmpty(locked) || string.IsNullOrEmpty(lockObjectInfo) || locked == lockObjectInfo)
            {
                DeleteLockObject(dbContext, machineName, cacheMachineUid, isUpload);
                return;
            }
            XElement remaining = XElement.Parse(locked);
            // Children match by their unformatted XML text, so a child is released only if it is
            // identical. For example, <o uid="1"/> releases <o uid="1"/> but not <o uid="1"
            // t="x"/>.
            HashSet<string> released = new HashSet<string>(XElement.Parse(lockObjectInfo).Elements().Select(e => e.ToString(SaveOptions.DisableFormatting)));
            remaining.Elements().Where(e => released.Contains(e.ToString(SaveOptions.DisableFormatting))).ToList().ForEach(e => e.Remove());
            // Objects still locked are written back as the shortened list; an empty list removes
            // the row.
            if (remaining.HasElements)
            {
                SaveLockObject(dbContext, machineName, cacheMachineUid, isUpload, remaining.ToString());
            }
            else
            {
                DeleteLockObject(dbContext, machineName, cacheMachineUid, isUpload);
            }
        }

        private static string LockSetting(bool isUpload)
        {
            // For example, isUpload true gives "Replication.LockObject.Upload".
            return "Replication.LockObject" + Direction(isUpload);
        }

        #endregion

        #region Purge and maintenance

        /// <summary>Purges the patients whose cache time is over: the patients the master picks from the list are removed here.</summary>
        public string PurgePatient(string patients, IContext[] contexts, out string patientsToPurgeXML)
        {
            // A server pair among the contexts replaces the stored one and stays in _servers for
            // later calls; otherwise the earlier pair is used.
            _servers = contexts.OfType<PRMServerPairContext>().FirstOrDefault() ?? _servers;
            Guid cacheMachineUid = GetCacheMachineUid(_servers);
            // The master chooses the patients from the list, and the cache server purges only when
            // the master returns some.
            patientsToPurgeXML = GetPatientsToPurge(_servers.MasterServer.PrmDatabase, Environment.MachineName, cacheMachineUid, patients);
            if (!string.IsNullOrEmpty(patientsToPurgeXML))
            {
                PurgeObject(_servers.CacheServer.PrmDatabase, Environment.MachineName, cacheMachineUid, patientsToPurgeXML);
            }
            return patientsToPurgeXML;
        }

        public string GetPatientsToPurge(IDBContext dbContext, string machineName, Guid cacheMachineUid, string tableToPurgeXML)
        {
            return RunProcedure(dbContext, machineName, "GetPatientsToPurge", "Replication_GetPatientsToPurge", true, "@cacheMachineUid", cacheMachineUid, "@tablesXML", tableToPurgeXML) as string;
        }

        /// <summary>When the maintenance task may start next (the setting's XML holds a StartTime attribute).</summary>
        public void LoadMaintenanceTaskStartTime(IDBContext dbContext, string machineName, Guid cacheMachineUid, out DateTime? startTime)
        {
            XElement setting = MaintenanceSetting(dbContext, machineName, cacheMachineUid);
            // The explicit cast to DateTime? yields null when there is no StartTime attribute.
            startTime = setting == null ? null : (DateTime?)setting.Attribute("StartTime");
        }

        /// <summary>The maintenance download's settings: the compressed part sizes, the processor and the tables to download.</summary>
        public void LoadMaintenanceTaskSetting(IDBContext dbContext, string machineName, Guid cacheMachineUid, out string maxCompressedFileSize, out string downloadProcessor, out string downloadTableConfig)
        {
            XElement setting = MaintenanceSetting(dbContext, machineName, cacheMachineUid);
            // Each value is the element's own XML, markup included, or an empty string when the
            // element is missing.
            maxCompressedFileSize = setting?.Element("MaxCompressedFileSize")?.ToString() ?? string.Empty;
            downloadProcessor = setting?.Element("processor")?.ToString() ?? string.Empty;
            downloadTableConfig = setting?.Element("tables")?.ToString() ?? string.Empty;
        }

        /// <summary>Of the tables the master offers, those this cache server downloads (the cache server's own list, when it has one).</summary>
        public void LoadDownloadSetting(IDBContext dbContext, string machineName, Guid cacheMachineUid, string downloadTableConfig, out string tablesToProcess)
        {
            // The cache server's own tables list, if it has one, filters the master's offer by
            // name, ignoring case.
            XElement own = MaintenanceSetting(dbContext, machineName, cacheMachineUid)?.Element("tables");
            if (own == null)
            {
                tablesToProcess = downloadTableConfig;
                return;
            }
            // For example, an offer of a, b and c with an own list of B keeps only b.
            HashSet<string> wanted = new HashSet<string>(own.Elements().Select(e => (string)e.Attribute("name")), StringComparer.OrdinalIgnoreCase);
            XElement offered = XElement.Parse(downloadTableConfig);
            // The elements are collected with ToList before removal, because removing while
            // enumerating Elements would disturb the iteration.
            offered.Elements().Where(e => !wanted.Contains((string)e.Attribute("name"))).ToList().ForEach(e => e.Remove());
            tablesToProcess = offered.ToString();
        }

        public void LoadDownloadFileInfo(IDBContext dbContext, string machineName, Guid cacheMachineUid, out DateTime? downloadStartDateTime, out string compressedFileName)
        {
            Tuple<DateTime?, string> info = ReadSetting(dbContext, machineName, "LoadDownloadFileInfo", DownloadFileInfoSetting, cacheMachineUid,
                s => Tuple.Create(s.Row.Table.Columns.Contains("LastModifiedDate") && !s.Row.IsNull("LastModifiedDate") ? (DateTime?)s.Row["LastModifiedDate"] : null, s.XMLValue), null);
            downloadStartDateTime = info?.Item1;
            compressedFileName = info?.Item2 ?? string.Empty;
        }

        public void UpdateDownloadFileInfo(IDBContext dbContext, string machineName, Guid cacheMachineUid, string compressedFileName)
        {
            WriteSetting(dbContext, machineName, "UpdateDownloadFileInfo", DownloadFileInfoSetting, cacheMachineUid, s => s.XMLValue = compressedFileName);
        }

        public void DeleteDownloadFileInfo(IDBContext dbContext, string machineName, Guid cacheMachineUid)
        {
            DeleteSetting(dbContext, machineName, "DeleteDownloadFileInfo", DownloadFileInfoSetting, cacheMachineUid);
        }

        /// <summary>Exports the tables to download (bcp) into compressed parts of zipFileSize bytes; the part list comes back as &lt;files&gt;.</summary>
        public void ExportData(IDBContext dbContext, string machineName, Guid cacheMachineUid, string downloadTableConfig, int zipFileSize, string downloadProcessor, out string fileToDownload, out string data)
        {
            // The procedure writes the parts into this machine's folder and returns their list;
            // data is always empty.
            fileToDownload = RunProcedure(dbContext, machineName, "ExportData", "Replication_ExportData", true, "@cacheMachineUid", cacheMachineUid, "@tablesXML", downloadTableConfig,
                "@zipFileSize", zipFileSize, "@processorXML", downloadProcessor, "@directory", FileDirectory(machineName)) as string;
            data = string.Empty;
        }

        /// <summary>Loads the exported tables the extracted files hold into this database.</summary>
        public void ImportData(IDBContext dbContext, string machineName, Guid cacheMachineUid, string downloadProcessor, string downloadTableConfig)
        {
            RunProcedure(dbContext, machineName, "ImportData", "Replication_ImportData", false, "@cacheMachineUid", cacheMachineUid, "@processorXML", downloadProcessor,
                "@tablesXML", downloadTableConfig, "@directory", FileDirectory(machineName));
        }

        /// <summary>Joins the downloaded parts the list names (&lt;files&gt;&lt;file name=""/&gt;) back into the export file.</summary>
        public void ExtractFile(IDBContext dbContext, string machineName, Guid cacheMachineUid, string downloadProcessor, string compressedFileNames)
        {
            string directory = FileDirectory(machineName);
            // File.Create truncates any earlier export file, and the parts are appended in list
            // order, so the list order decides the byte order of the rebuilt file.
            using (FileStream target = File.Create(Path.Combine(directory, ReplicationConstants._CompressedFileName_Default)))
            {
                foreach (string part in XElement.Parse(compressedFileNames).Elements().Select(e => (string)e.Attribute("name")).Where(n => !string.IsNullOrEmpty(n)))
                {
                    // Only the file name of each entry is used, so parts are always read from the
                    // machine's folder.
                    byte[] bytes = File.ReadAllBytes(Path.Combine(directory, Path.GetFileName(part)));
                    target.Write(bytes, 0, bytes.Length);
                }
            }
        }

        /// <summary>A maintenance file's content, base64.</summary>
        public void LoadFile(IDBContext dbContext, string machineName, Guid cacheMachineUid, string fileName, out string data)
        {
            string path = Path.Combine(FileDirectory(machineName), Path.GetFileName(fileName));
            // A missing file gives an empty string instead of an error.
            data = File.Exists(path) ? Convert.ToBase64String(File.ReadAllBytes(path)) : string.Empty;
        }

        public void SaveFile(IDBContext dbContext, string machineName, Guid cacheMachineUid, string fileName, string data)
        {
            // Overwrites an existing file; invalid base64 throws FormatException.
            File.WriteAllBytes(Path.Combine(FileDirectory(machineName), Path.GetFileName(fileName)), Convert.FromBase64String(data));
        }

        public void DeleteFile(IDBContext dbContext, string machineName, Guid cacheMachineUid, string fileName)
        {
            string path = Path.Combine(FileDirectory(machineName), Path.GetFileName(fileName));
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        private XElement MaintenanceSetting(IDBContext dbContext, string machineName, Guid cacheMachineUid)
        {
            // The machine's own row is tried first, then the first row with the name alone; empty
            // XML in either counts as missing.
            return ReadSetting(dbContext, machineName, "MaintenanceTaskSetting", MaintenanceTaskSetting, cacheMachineUid, s => string.IsNullOrEmpty(s.XMLValue) ? null : XElement.Parse(s.XMLValue), null)
                ?? ReadSetting(dbContext, machineName, "MaintenanceTaskSetting", MaintenanceTaskSetting, null, s => string.IsNullOrEmpty(s.XMLValue) ? null : XElement.Parse(s.XMLValue), null);
        }

        /// <summary>The folder of the machine's maintenance files (created when missing).</summary>
        private static string FileDirectory(string machineName)
        {
            // CreateDirectory returns the folder even when it already exists, so each call both
            // ensures it and locates it.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), ReplicationConstants._DownloadDirectory, machineName)).FullName;
        }

        #endregion

        #region Common database versions

        /// <summary>The versions of the common (FDB, product) databases this cache server has, and when each table was last updated.</summary>
        public void GetCommonDB_Version(IDBContext dbContext, string machineName, Guid cacheMachineUid, bool isUpload, out string fdbVersionXML, out string commonDBVersionXML, out string productCommonXML, out string tablesWithLastUpdate)
        {
            // The version rows are shared, not kept per machine; a missing row reads as an empty
            // string.
            fdbVersionXML = ReadSetting(dbContext, machineName, "GetCommonDB_Version", FDBVersionSetting, null, s => s.XMLValue, string.Empty);
            commonDBVersionXML = ReadSetting(dbContext, machineName, "GetCommonDB_Version", CommonDBVersionSetting, null, s => s.XMLValue, string.Empty);
            // A null or non-string procedure result becomes an empty string.
            productCommonXML = RunProcedure(dbContext, machineName, "GetCommonDB_Version", "Replication_GetProductCommonXML", true, "@cacheMachineUid", cacheMachineUid, "@isUpload", isUpload) as string ?? string.Empty;
            tablesWithLastUpdate = RunProcedure(dbContext, machineName, "GetCommonDB_Version", "Replication_GetCommonTablesLastUpdate", true, "@cacheMachineUid", cacheMachineUid) as string ?? string.Empty;
        }

        public void UpdateCommonDB_Version(IDBContext dbContext, string machineName, string commonDBVersionXML)
        {
            WriteSetting(dbContext, machineName, "UpdateCommonDB_Version", CommonDBVersionSetting, null, s => s.XMLValue = commonDBVersionXML);
        }

        public void UpdateFDBVersion(IDBContext dbContext, string machineName, string fdbVersionXML)
        {
            WriteSetting(dbContext, machineName, "UpdateFDBVersion", FDBVersionSetting, null, s => s.XMLValue = fdbVersionXML);
        }

        /// <summary>
        /// Hands the tables just updated to the replication processor the rule config names for them: a type
        /// (assembly-qualified name) whose ProcessTables(IDBContext, List&lt;string&gt;, object) runs on this server.
        /// </summary>
        public void ProcessorIReplicationProcessorObjectAQN(IDBContext dbContext, string machineName, List<string> completedUpdateTableNames, object value)
        {
            // Only the tables just updated are considered, and each processor type runs once even
            // when it handles several tables.
            foreach (string aqn in ReplicationRuleConfig.GetCommonDBTableElements().Where(e => completedUpdateTableNames.Contains(e.GetAttribute("name")))
                .Select(e => e.GetAttribute("ProcessorAQN")).Where(a => !string.IsNullOrEmpty(a)).Distinct())
            {
                // The type is resolved by partial name, and its ProcessTables runs in the current
                // server context with the full list of updated names and the value.
                SyncTaskManager.Run(global::Framework.Activation.TypeResolver.GetTypeWithPartialName(aqn, true), PRMServerContext.Current, "ProcessTables", new object[] { completedUpdateTableNames, value });
            }
        }

        #endregion

        #region Settings and procedures

        private static string Direction(bool isUpload)
        {
            // Suffix for setting names that differ by direction.
            return isUpload ? ".Upload" : ".Download";
        }

        private static ReplicationSettings FindSetting(ObjectContext oc, string name, Guid? cacheMachineUid)
        {
            ReplicationSettingsFactory factory = new ReplicationSettingsFactory(oc);
            // With a uid, both the name and GuidValue must match; without one, the first row with
            // the name is taken, whatever its GuidValue.
            return cacheMachineUid.HasValue ? factory.FindFirst("Name = {0} and GuidValue = {1}", name, cacheMachineUid.Value) : factory.FindFirst("Name = {0}", name);
        }

        private T ReadSetting<T>(IDBContext dbContext, string machineName, string task, string name, Guid? cacheMachineUid, Func<ReplicationSettings, T> read, T missing)
        {
            // Each read has its own task scope and object context, and read runs before they are
            // disposed, while the row is still attached.
            using (new TaskManagerUsing(new TaskBase(GetType(), task, dbContext, machineName), true))
            using (ObjectContext oc = dbContext.GetObjectContext(GetType().ToString(), true))
            {
                ReplicationSettings setting = FindSetting(oc, name, cacheMachineUid);
                // missing is returned only for an absent row; a row that exists, even with an
                // empty value, goes through read.
                return setting == null ? missing : read(setting);
            }
        }

        private void WriteSetting(IDBContext dbContext, string machineName, string task, string name, Guid? cacheMachineUid, Action<ReplicationSettings> write)
        {
            using (new TaskManagerUsing(new TaskBase(GetType(), task, dbContext, machineName), true))
            using (ObjectContext oc = dbContext.GetObjectContext(GetType().ToString(), true))
            {
                ReplicationSettings setting = FindSetting(oc, name, cacheMachineUid);
                if (setting == null)
                {
                    setting = new ReplicationSettingsFactory(oc).CreateObject();
                    setting.Name = name;
                    // A new row without a machine uid gets Guid.Empty, and a later lookup without
                    // a uid still finds it by name alone.
                    setting.GuidValue = cacheMachineUid ?? Guid.Empty;
                }
                write(setting);
                // The change is saved within this call's context before the context is disposed.
                oc.SaveChanges(true);
            }
        }

        private void DeleteSetting(IDBContext dbContext, string machineName, string task, string name, Guid? cacheMachineUid)
        {
            using (new TaskManagerUsing(new TaskBase(GetType(), task, dbContext, machineName), true))
            using (ObjectContext oc = dbContext.GetObjectContext(GetType().ToString(), true))
            {
                ReplicationSettings setting = FindSetting(oc, name, cacheMachineUid);
                if (setting != null)
                {
                    setting.Delete();
                    oc.SaveChanges(true);
                }
            }
        }

        /// <summary>Runs a replication stored procedure (parameters as name, value pairs); scalar: returns its first value.</summary>
        private object RunProcedure(IDBContext dbContext, string machineName, string task, string procedure, bool scalar, params object[] parameters)
        {
            using (new TaskManagerUsing(new TaskBase(GetType(), task, dbContext, machineName), true))
            using (ObjectContext oc = dbContext.GetObjectContext(GetType().ToString(), true))
            {
                DbObjectContextCommand cmd = new DbObjectContextCommand(procedure);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Timeout = 1800;
                // Parameters pair up as name, then value, and a trailing unpaired name is ignored:
                // ("@a", 1, "@b") adds only @a.
                for (int i = 0; i + 1 < parameters.Length; i += 2)
                {
                    cmd.AddParameter((string)parameters[i], parameters[i + 1]);
                }
                if (scalar)
                {
                    // A scalar call returns the procedure's single value; other calls run it and
                    // return null.
                    return oc.ExecuteScalar(cmd);
                }
                oc.ExecuteNonQuery(cmd);
                return null;
            }
        }

        #endregion
    }
}
