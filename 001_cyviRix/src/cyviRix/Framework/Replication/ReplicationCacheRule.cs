/*
 * Holds the small records that replication code passes around: failed-commit table descriptions,
 * replicated-table snapshots, per-object lock entries and update markers. LockObjectInfos is a
 * list of LockObjectInfo entries, told apart by table name plus object Uid. Load fills the list
 * from the lock XML stored for this machine and cache machine. Add appends entries derived from
 * changed rows and then saves the whole list back as XML. Both do nothing when the list was built
 * with collectData false, and the <tables><table .../></tables> shape written by ToXML is the
 * shape Load accepts, so entries survive a save and reload.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Xml;
using ApplicationServer.Interfaces;
using cyviRix.FrameworkBO.Util;
using cyviRix.FrameworkBO.Caching;
using cyviRix.FrameworkBO.Replication;
#region log4net
using log4net;
#endregion

namespace cyviRix.Framework.Replication
{    
    /// <summary>
    /// Describes a table for a failed commit, optionally with a parent table/column, a select
    /// column and an FRS table/column pair. Every string member except the two given to the
    /// constructor starts as an empty string, and KeyValues starts null.
    /// </summary>
    public class FailedToCommitTableInfo
    {
        private string _parentTableName;
        private string _parentColumnName;

        private string _tableName;
        private string _columnName;

        private string _selectByColumn;
        List<object> _keyValues;

        private string _frsTableName;
        private string _frsColumnName;
        public FailedToCommitTableInfo(string tableName, string columnName)
        {
            _parentTableName = string.Empty;
            _parentColumnName = string.Empty;

            _tableName = tableName;
            _columnName = columnName;
            _keyValues = null;

            _selectByColumn = string.Empty;

            _frsTableName = string.Empty;
            _frsColumnName = string.Empty;
        }

        public string ParentTableName
        {
            get
            {
                return _parentTableName;
            }
            set
            {
                _parentTableName = value;
            }
        }

        public string ParentColumnName
        {
            get
            {
                return _parentColumnName;
            }
            set
            {
                _parentColumnName = value;
            }
        }

        public string TableName
        {
            get
            {
                return _tableName;
            }
            set
            {
                _tableName = value;
            }
        }
        public string ColumnName
        {
            get
            {
                return _columnName;
            }
            set
            {
                _columnName = value;
            }
        }
        /// <summary>
        /// Created on first read, so callers can add key values without null checks; every later
        /// read returns that same list.
        /// </summary>
        public List<object> KeyValues
        {
            get
            {
                if (_keyValues == null)
                {
                    _keyValues = new List<object>();
                }
                return _keyValues;
            }
        }

        public string SelectByColumn
        {
            get
            {
                return _selectByColumn;
            }
            set
            {
                _selectByColumn = value;
            }
        }

        public string FRSTableName
        {
            get
            {
                return _frsTableName;
            }
            set
            {
                _frsTableName = value;
            }
        }
        public string FRSColumnName
        {
            get
            {
                return _frsColumnName;
            }
            set
            {
                _frsColumnName = value;
            }
        }

        /// <summary>
        /// True only when both FRS names are non-empty; since the constructor sets both to empty
        /// strings, this stays false until both setters receive non-empty values.
        /// </summary>
        public bool HasForcedRelationship
        {
            get
            {
                return !string.IsNullOrEmpty(FRSTableName) && !string.IsNullOrEmpty(FRSColumnName);
            }
        }
    }

    /// <summary>
    /// Groups a table name with its cache tables and, per key, lists of parent Guids; the
    /// constructor stores the caller's collections by reference, not copies.
    /// </summary>
    public class ReplicatedTableInfo : IDisposable
    {
        protected string _tableName;
        protected List<ICacheTable> _cacheTables;
        protected Dictionary<string, List<Guid>> _parentObjects;

        public ReplicatedTableInfo(string tableName, List<ICacheTable> cacheTables, Dictionary<string, List<Guid>> parentObjects)
        {
            _tableName = tableName;
            _cacheTables = cacheTables;
            _parentObjects = parentObjects;
        }
        public string TableName { get { return _tableName; } }
        public List<ICacheTable> CacheTables { get { return _cacheTables; } }
        public Dictionary<string, List<Guid>> ParentObjects { get { return _parentObjects; } }

        #region IDisposable Members

        /// <summary>
        /// Empties every Guid list and the dictionary, then clears and drops the cache table list.
        /// Because these are the caller's own collections, anyone else holding them sees them
        /// emptied; afterwards CacheTables returns null while ParentObjects returns the empty
        /// dictionary.
        /// </summary>
        public void Dispose()
        {

            if (_parentObjects != null)
            {
                foreach (KeyValuePair<string, List<Guid>> kvp in _parentObjects)
                {
                    List<Guid> guids = kvp.Value;
                    if (guids != null)
                    {
                        guids.Clear();
                    }
                }
                _parentObjects.Clear();
            }

            if (_cacheTables != null)
            {
                _cacheTables.Clear();
                _cacheTables = null;
            }
        }

        #endregion
    }

    /// <summary>
    /// One lock entry: a table, the locked object's Uid, the Uid that last modified it, and an
    /// optional full-sync flag.
    /// </summary>
    public class LockObjectInfo
    {
        protected string _tableName;
        protected bool? _fullSync;
        protected Guid _lockObjectUid;
        protected Guid _lockByUid;

        public LockObjectInfo(string tableName, bool? fullSync, Guid lockObjectUid, Guid lockByUid)
        {
            _tableName = tableName;
            _fullSync = fullSync;
            _lockObjectUid = lockObjectUid;
            _lockByUid = lockByUid;
        }

        /// <summary>
        /// Emits one tab-indented, self-closing table element ending in CRLF. fullSync is written
        /// only when it has a value, as True or False, which bool.TryParse in Load reads back; a
        /// null flag is simply left out.
        /// </summary>
        public string ToXML()
        {
            string strXml = string.Format("\t<table name=\"{0}\" ObjectUid=\"{1}\" LastModifiedByUid=\"{2}\" ",
                _tableName, _lockObjectUid, _lockByUid);
            if (_fullSync.HasValue)
            {
                strXml += string.Format("fullSync=\"{0}\" ", _fullSync.Value);
            }
            strXml += "/>\r\n";

            return strXml;
        }
        public string TableName { get { return _tableName; } }
        public bool? FullSync { get { return _fullSync; } }
        public Guid LockObjectUid { get { return _lockObjectUid; } }
        public Guid LockByUid { get { return _lockByUid; } }
    }

    /// <summary>
    /// A list of lock entries with its own load-and-save round trip; the collectData value chosen
    /// at construction switches both Load and Add off.
    /// </summary>
    public class LockObjectInfos : List<LockObjectInfo>, IDisposable
    {
        protected bool _collectData;


        public LockObjectInfos(bool collectData)
        {
            _collectData = collectData;
        }

        /// <summary>
        /// Reads the stored lock XML for this machine name and cacheMachineUid and appends each
        /// entry not already in the list.
        /// </summary>
        public void Load(IDBContext dbContext, Guid cacheMachineUid, bool isUpload, ILog logger)
        {
            if (!CollectData) { return; }

            string xml = string.Empty;
            // Up to five attempts. ReplicationExceptionUtil.HandleRetry decides whether a failure
            // is retried, and when it returns false the exception is rethrown. If all five
            // attempts fail with retries allowed, xml stays empty and the next check returns.
            for (int retryCnt = 0; retryCnt < 5; retryCnt++)
            {
                try
                {
                    using (ReplicationUtilities service = new ReplicationUtilities())
                    {
                        xml = service.LoadLockObject(dbContext, Environment.MachineName, cacheMachineUid, isUpload);
                    }
                    break;
                }
                catch (Exception ex)
                {
                    if (!ReplicationExceptionUtil.HandleRetry(ex, retryCnt)) { throw; }
                }
            }

            // Text not starting exactly with <tables> counts as no locks rather than being parsed.
            // That includes leading whitespace or an XML declaration.
            if (string.IsNullOrEmpty(xml) || !xml.StartsWith("<tables>")) { return; }

            XmlDocument docXml = new XmlDocument();
            docXml.LoadXml(xml);

            List<XmlElement> lockTables = docXml.SelectNodes("tables/table").OfType<XmlElement>().ToList();

            formatting formatter = new formatting();
            foreach (XmlElement lockTable in lockTables)
            {
                string tableName = lockTable.GetAttribute("name");

                // An ObjectUid that fails to parse becomes Guid.Empty, and the element is then
                // skipped by the check below.
                Guid objectUid = Guid.Empty;
                if (!formatter.TryParse(lockTable.GetAttribute("ObjectUid"), out objectUid))
                {
                    objectUid = Guid.Empty;
                }

                // Already added
                if (!objectUid.Equals(Guid.Empty) && !Exists(s => s.TableName.Equals(tableName) && s.LockObjectUid.Equals(objectUid)))
                {
                    // A missing or unparsable LastModifiedByUid is kept as Guid.Empty instead of
                    // dropping the entry.
                    Guid lastModifiedByUid;
                    if (!formatter.TryParse(lockTable.GetAttribute("LastModifiedByUid"), out lastModifiedByUid))
                    {
                        lastModifiedByUid = Guid.Empty;
                    }

                    // fullSync stays null when the attribute is absent, empty or not a boolean, so
                    // the next ToXML omits it.
                    bool? fullSync;
                    if (lockTable.HasAttribute("fullSync") && !string.IsNullOrEmpty(lockTable.GetAttribute("fullSync")))
                    {
                        bool value;
                        if (bool.TryParse(lockTable.GetAttribute("fullSync"), out value))
                        {
                            fullSync = value;
                        }
                        else
                        {
                            fullSync = null;
                        }
                    }
                    else
                    {
                        fullSync = null;
                    }
                    LockObjectInfo lockObject = new LockObjectInfo(tableName, fullSync, objectUid, lastModifiedByUid);
                    this.Add(lockObject);
                }
            }
        }

        /// <summary>
        /// Turns changed rows of lock-relevant tables into lock entries. If the list is then
        /// non-empty, it saves the whole list, including entries loaded earlier by Load, and
        /// returns the saved XML. Because the save runs whenever Count is above zero, a call that
        /// adds nothing still re-saves previously loaded entries; with nothing collected it returns
        /// an empty string.
        /// </summary>
        public string Add(IDBContext dbContext, Guid cacheMachineUid, bool isUpload, List<ICacheTableValues> ctvsResults, ILog logger)
        {
            string lockObjectXml = string.Empty;

            if (!CollectData || ctvsResults == null || ctvsResults.Count() <= 0) { return lockObjectXml; }

            // Only master table with Uid columns will be checked for lock
            List<XmlElement> lockElements = ReplicationConfigUtil.LockTableElements().Union(ReplicationConfigUtil.ProcessorAQNElements()).Distinct(
            (s, t) =>
            {
                // The lock table and processor element lists are merged, and this comparer treats
                // two elements with the same name attribute as the same table.
                string s_name = s.GetAttribute("name");
                string t_name = t.GetAttribute("name");
                return s_name.Equals(t_name);
            }).ToList();
            if (lockElements == null || lockElements.Count() <= 0) { return lockObjectXml; }

            // Keeps only change sets whose TableName matches a lock element name and which hold at
            // least one row.
            var changedTables = ctvsResults
                .Join(lockElements, s => s.TableName, t => t.GetAttribute("name"), (s, t) => s)
                .Where(s => s.Values.Count > 0).ToList();
            if (changedTables.Count() <= 0) { return lockObjectXml; }

            foreach (var ctvs in changedTables)
            {
                // Position of the first primary key column in a row's value array.
                // GetPrimaryKeyColumns must return at least one column for the table, or the [0]
                // index throws.
                int changeverPosition = ReplicationConfigUtil.GetPropertyOrdinal(ctvs.TableName, ReplicationConfigUtil.GetPrimaryKeyColumns(ctvs.TableName)[0]);

                // Each row's Values is cast to object[]. The comparer treats rows holding equal
                // values at the key position as duplicates, so several changes to one object count
                // once.
                List<IChangeValues> changedValues = ctvs.Values.Distinct((s, t) =>
                {
                    return ((object[])s.Values).ElementAt(changeverPosition).Equals(((object[])t.Values).ElementAt(changeverPosition));
                }).ToList();
                if (changedValues != null && changedValues.Count() > 0)
                {
                    bool fullSync = ctvs.FullSync;

                    foreach (IChangeValues value in changedValues)
                    {
                        // A key value that is not a Guid, an integer key or null for example,
                        // leaves objectUid as Guid.Empty and the row is skipped.
                        object objValue = ClientCacheManagerUtil.ColumnValue(ctvs.TableName, ReplicationConfigUtil.GetPrimaryKeyColumns(ctvs.TableName)[0], value);
                        Guid objectUid = Guid.Empty;
                        if (objValue is Guid)
                        {
                            objectUid = (Guid)objValue;
                        }

                        // Already added
                        if (!objectUid.Equals(Guid.Empty) && !Exists(s => s.TableName.Equals(ctvs.TableName) && s.LockObjectUid.Equals(objectUid)))
                        {
                            // lockByUid stays Guid.Empty when the table has no LastModifiedByUid
                            // column or its value there is not a Guid.
                            Guid lockByUid = Guid.Empty;
                            if (ReplicationConfigUtil.HasLastModifiedByUidColumn(ctvs.TableName))
                            {
                                objValue = ClientCacheManagerUtil.ColumnValue(ctvs.TableName, "LastModifiedByUid", value);
                                if (objValue is Guid)
                                {
                                    lockByUid = (Guid)objValue;
                                }
                            }

                            // Add it if not added
                            if (!Exists(s => s.TableName.Equals(ctvs.TableName) && s.LockObjectUid.Equals(objectUid) && s.LockByUid.Equals(lockByUid)))
                            {
                                // The set's FullSync flag applies to every row. When it is false,
                                // a row whose ChangeVersion is -1 is still recorded with fullSync
                                // true, while a row with no ChangeVersion keeps false.
                                bool tmpFullSync = fullSync;
                                if (!tmpFullSync)
                                {
                                    if (value.ChangeVersion.HasValue)
                                    {
                                        if (-1 == value.ChangeVersion.Value)
                                        {
                                            tmpFullSync = true;
                                        }
                                    }
                                }

                                LockObjectInfo lockObject = new LockObjectInfo(ctvs.TableName, tmpFullSync, objectUid, lockByUid);
                                this.Add(lockObject);
                            }
                        }
                    }
                }
            }

            // Uses the same five-attempt retry as Load. The XML is returned whether or not a save
            // attempt completed.
            if (this.Count() > 0)
            {
                lockObjectXml = ToXML();
                for (int retryCnt = 0; retryCnt < 5; retryCnt++)
                {
                    try
                    {
                        using (ReplicationUtilities service = new ReplicationUtilities())
                        {
                            service.SaveLockObject(dbContext, Environment.MachineName, cacheMachineUid, isUpload, lockObjectXml);
                        }
                        break;
                    }
                    catch (Exception ex)
                    {
                        if (!ReplicationExceptionUtil.HandleRetry(ex, retryCnt)) { throw; }
                    }
                }
            }

            return lockObjectXml;
        }

        /// <summary>
        /// Concatenates each entry's element inside one tables element, dropping entries whose XML
        /// text is identical. For two entries the result is &lt;tables&gt; followed by both
        /// CRLF-ended lines and then &lt;/tables&gt;. An empty list gives an empty string, which
        /// also keeps Aggregate from running on an empty sequence, where it would throw.
        /// </summary>
        public string ToXML()
        {
            string xml = string.Empty;
            if (this.Count > 0)
            {
                xml = string.Format("<tables>{0}</tables>",
                        this.Select(s => s.ToXML()).Distinct().Aggregate((current, next) => current + next));
            }
            return xml;
        }
        public bool CollectData { get { return _collectData; } }

        #region IDisposable Members

        /// <summary>
        /// Only the entries are cleared; CollectData is unchanged, so the same list can be loaded
        /// again.
        /// </summary>
        public void Dispose()
        {
            if (this != null)
            {
                this.Clear();
            }
        }
        #endregion
    }

    /// <summary>
    /// A table name and update category with the time of the last update and a completion flag;
    /// only the time and flag can be changed after construction.
    /// </summary>
    public class CommonDBUpdateInfo
    {
        protected string _tableName;
        protected string _updateCategory;
        protected DateTime _lastUpdate;
        protected bool _updateComplete;

        public CommonDBUpdateInfo(string tableName, string updateCategory, DateTime lastUpdate, bool updateComplete)
        {
            _tableName = tableName;
            _updateCategory = updateCategory;
            _lastUpdate = lastUpdate;
            _updateComplete = updateComplete;
        }

        public string TableName { get { return _tableName; } }

        public string UpdateCategory { get { return _updateCategory; } }

        public DateTime LastUpdate
        {
            set { _lastUpdate = value; }
            get { return _lastUpdate; }
        }

        public bool UpdateComplete
        {
            get { return _updateComplete; }
            set { _updateComplete = value; }
        }

        /// <summary>
        /// Writes LastUpdate under the LastExternalSyncDate attribute in DateTime's default string
        /// form for the current culture. UpdateComplete is not written.
        /// </summary>
        public string ToXML()
        {
            string strXml = string.Format("\t<table name=\"{0}\" UpdateCategory=\"{1}\" LastExternalSyncDate=\"{2}\" ", _tableName, _updateCategory, _lastUpdate);
            strXml += "/>\r\n";

            return strXml;
        }

    }
}
