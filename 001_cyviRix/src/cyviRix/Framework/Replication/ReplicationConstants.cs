/*
 * Holds the shared names and text templates that replication code uses. These include table and
 * column names, element and attribute tags of the replication rule XML, and XPath patterns with
 * {n} placeholders meant for string.Format. It also holds T-SQL fragments, setting keys, sentinel
 * anchor values and numeric limits. All members are const except two static readonly Guids, and
 * nothing here changes at run time. Several XPath strings spell tag names out literally instead of
 * building them from the tag constants, so renaming a tag means editing the matching XPaths by
 * hand.
 */
using System;
using System.Xml.XPath;
using System.Web;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Util;
using static cyviRix.Framework.Util.Logging;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// Static class with no methods; callers read these values directly.
    /// </summary>
    public static class ReplicationConstants
    {
        #region Column name constants

        public const string Message = "Message";
        public const string LastModifiedDate = "LastModifiedDate";
        public const string LastModifiedAtLastSync = "LastModifiedAtLastSync";
        public const string LastReplicationDate = "LastReplicationDate";
        public const string UserDefined = "UserDefined";
        public const string ReplicationUpdateScript = "ListReplicationUpdateScript";
        public const string RawAttachment = "RawAttachment";
        public const string Attachment = "Attachment";
        public const string ExternalID = "ExternalID";
        /// <summary>
        /// Suffix text; appended to a name such as "Patient", it yields "Patient_Attachment".
        /// </summary>
        public const string RawAttachmentDBSuffux = "_Attachment";

        // DataBase 
        public const string DBPlaceholder_Main = "$DBNAME_Main$";
        /// <summary>
        /// "$DBNAME$" is not a substring of "$DBNAME_Main$", because the character after DBNAME
        /// differs, so replacing either placeholder in a script leaves the other untouched.
        /// </summary>
        public const string DBPlaceholder = "$DBNAME$";
        public const string SQLPlaceholder = "$DBSQL$";

    	// Table mentioned in xml file
        #region Replication table name

    	public const string LastModifiedByUid = "LastModifiedByUid";
        public const string RelAttachmentGroup = "RelAttachmentGroup";
        /// <summary>
        /// Declared static readonly because Guid cannot be a C# const; both values are fixed for
        /// the life of the process.
        /// </summary>
        public static readonly Guid GuidDone = new Guid("42B538EE-5C83-4b51-9801-E9F27E32644B");
        public static readonly Guid GuidFirstObject = new Guid("915657F3-61A0-4806-B952-DC006A16F949");
        /// <summary>
        /// When assigned to a command's CommandTimeout, which counts seconds, this allows five
        /// minutes.
        /// </summary>
        public const int MAX_SELECTCOMMAND_TIMEOUT = 300;
        /// <summary>
        /// Nests dbo.getMaxDate twice to get the latest of three columns, first comparing
        /// LastModifiedDate with LastModifiedAtLastSync and then comparing that result with
        /// LastReplicationDate; the database must define that two-argument function.
        /// </summary>
        public const string MaxChangeDate = "[dbo].[getMaxDate]([dbo].[getMaxDate](LastModifiedDate, LastModifiedAtLastSync), LastReplicationDate)";
        /// <summary>
        /// {0} is a table alias applied to all three columns, so formatting with "p" gives
        /// p.LastModifiedDate, p.LastModifiedAtLastSync and p.LastReplicationDate inside the same
        /// nested getMaxDate calls.
        /// </summary>
        public const string MaxChangeDateWithPrefix = "[dbo].[getMaxDate]([dbo].[getMaxDate]({0}.LastModifiedDate, {0}.LastModifiedAtLastSync), {0}.LastReplicationDate)";
        public const string ListCacheMachine = "ListCacheMachine";   // Table name
        public const string ListFormularyVendor = "ListFormularyVendor";   // Table name
        public const string Person = "Person";
        public const string Visit = "Visit";
        public const string Appointment           = "Appointment";
        public const string Patient = "Patient";
        public const string PatientUid = "PatientUid";
        public const string UserPRM = "UserPRM";
        public const string ListCalendar = "ListCalendar";
         /// <summary>
        /// The table name for Provider.
        /// </summary>
        public const string Provider = "Provider";
        public const string PracticeSettings = "PracticeSettings";
		public const string Superbill = "Superbill";
        public const string AttachmentGroup = "AttachmentGroup";
        public const string HospitalRound = "HospitalRound";
        public const string AccountResponsibleParty = "AccountResponsibleParty";
        public const string Account = "Account";
        public const string ReplicationFilter = "ReplicationFilter";
        public const string ReplicationQueue = "ReplicationQueue";
        public const string ViewFindPatient = "ViewFindPatient";
        public const string ViewListCacheMachine = "ViewListCacheMachine";

        /// <summary>
        /// Table name, kept apart from the group above.
        /// </summary>
        public const string ReplicationSettings = "ReplicationSettings";

        #endregion

        #region Column Name
        /// <summary>
        /// Column names shared by several tables.
        /// </summary>
        public const string OwnerUid = "OwnerUid";
        public const string ARBatch = "ARBatch";
        public const string ARBatchUid = "ARBatchUid";
        public const string AR_Ledger = "AR_Ledger";
        public const string CacheMachineUid = "CacheMachineUid";
        public const string Status = "Status";
        public const string Audit = "Audit";
        #endregion

        #region Rule Based Replication

        // Config file
        public const string ReplicateEverything = "ReplicateEverything";
        
        /// <summary>
        /// Element and attribute names of the replication rule XML; XPath matching on these names
        /// is case-sensitive, so the mixed casing must be kept exactly.
        /// </summary>
        public const string _replicationTablesElementTag = "tables";
        public const string _replicationTableElementTag = "table";
        public const string _rootTableElementTag = "parent";
        public const string _childTableElementTag = "child";
        public const string _referenceTableElementTag = "reference";
        public const string _forcedRelationshipsElementTag = "ForcedRelationships";
        public const string _tableNameAttributeTag = "name";
        public const string _foreignTableNameAttributeTag = "foreignTable";
        public const string _localColumnNameAttributeTag = "local";
        public const string _foreignColumnNameAttributeTag = "foreign";
        /// <summary>
        /// Attribute names from here on start with a capital letter, unlike "name", "local" and
        /// "foreign" above, and must match the XML exactly.
        /// </summary>
        public const string _maxRowsAttributeTag = "MaxRows";
        public const string _EMRAdminTableAttributeTag = "EMRAdminTable";
        public const string _sequenceAttributeTag = "Sequence";
        public const string _selfReferencingAttributeTag = "SelfReferencing";
        public const string _transferDirectionAttributeTag = "TransferDirection";
        public const string _selectByAttributeTag = "SelectBy";
        public const string _neverReplicateAttributeTag = "NeverReplicate";
        public const string _ensureExternalIDAttributeTag = "EnsureExternalID";
        public const string _toAvoidAttributeTag = "ToAvoid";
        public const string _rootTableOfNonAdminTableAttributeTag = "RootTableOfNonAdminTable";
        public const string _upcastToParentTableAttributeTag = "UpcastToParentTable";
        public const string _columnNameAttributeTag = "ColumnName";
        public const string _columnElementTag = "column";

        // SelectFKsForeign
        public const string _selectRootTableElement_XPATH = @"tables/table[@name='{0}']/parent/reference";
        /// <summary>
        /// {0} is the referenced table and {1} the local column; for example, ("Patient",
        /// "PatientUid") selects parent references with foreignTable='Patient' and
        /// local='PatientUid'. Arguments must not contain a single quote, because that would end
        /// the literal early.
        /// </summary>
        public const string _selectRootTableElementByReferencedTableName_XPATH = @"tables/table/parent/reference[@foreignTable='{0}' and @local='{1}']";
        /// <summary>
        /// Selects the child references of the table named {0}; the next constant has identical
        /// text, so editing one does not change the other.
        /// </summary>
        public const string _selectChildTableElement_XPATH = @"tables/table[@name='{0}']/child/reference";
        public const string _selectForeignKeys_XPATH = @"tables/table[@name='{0}']/child/reference";
        /// <summary>
        /// These paths are relative and begin at "tables", so they must be evaluated from the node
        /// whose child is the tables element, such as the XmlDocument itself.
        /// </summary>
        public const string _selectTable_XPATH = @"tables/table";
        public const string _selectTableByName_XPATH = @"tables/table[@name = '{0}']";
        /// <summary>
        /// In XPath 1.0 a table without the attribute yields an empty node-set, and "!= ''" is
        /// false for it, so only tables whose EnsureExternalID attribute is present and non-empty
        /// are selected.
        /// </summary>
        public const string _selectEnsureExternalID_XPATH = @"tables/table[@EnsureExternalID != '']";
        /// <summary>
        /// Returns the ForcedRelationships elements from every table at once, not from a single
        /// named table.
        /// </summary>
        public const string _selectForcedRelationships_XPATH = @"tables/table/ForcedRelationships";

        // SelectFKsDependOnMe
        public const string _selectForeignKeysDependOnMe_XPATH = @"tables/table/child/reference[@foreignTable='{0}']";
        public const string _selectForeignKeysDependOnMe_XPATHWithTableName = @"tables/table/child/reference[@foreignTable='{0}' and @foreign='{1}' and not(@SelfReferencing)]";

        // Download
        public const string _selectEMRAdminTable_XPATH = @"tables/table[@EMRAdminTable='{0}']";

        // Upload
        public const string _selectReplicatedTables_XPATH = @"tables/table";
        /// <summary>
        /// Same rule as EnsureExternalID above: only tables with a non-empty TransferDirection
        /// attribute are selected.
        /// </summary>
        public const string _selectTransferDirection_XPATH = @"tables/table[@TransferDirection != '']";
    	/// <summary>
    	/// Matches only the exact text 'True'; a value such as "true" is not selected.
    	/// </summary>
    	public const string _selectRootTableOfNonAdminTable_XPATH = @"tables/table[@RootTableOfNonAdminTable = 'True']";
    	/// <summary>
    	/// Selects the parent references of tables marked UpcastToParentTable='True'; the later
    	/// constant with the same prefix also filters by referenced table.
    	/// </summary>
    	public const string _selectUpcastToParentTableElement_XPATH = @"tables/table[@UpcastToParentTable = 'True']/parent/reference";

        // Tags and values
        //SyncReceivedAnchorSame_SP with original change tracking
        public const string SyncReceivedAnchor_QRY = "SELECT TOP 1 CT.[{2}],\r\n  COALESCE (CT.[SYS_CHANGE_VERSION], 0) AS LastSyncReceivedAnchor,\r\n  CHANGE_TRACKING_CURRENT_VERSION () AS NewSyncReceivedAnchor\r\nFROM CHANGETABLE(VERSION [{0}]..[{1}], ([{2}]), (@{2})) AS CT\r\n  INNER JOIN [{0}]..[{1}] AS t   ON CT.[{2}] = t.[{2}]\r\nORDER BY CT.[SYS_CHANGE_VERSION] DESC";

    	/// <summary>
    	/// Result-table name for the anchor query, spelled the same as the query constant's own
    	/// name.
    	/// </summary>
    	public const string SyncReceivedAnchor_DSTableName = "SyncReceivedAnchor_QRY";
    	/// <summary>
    	/// These two match the column aliases in SyncReceivedAnchor_QRY. The query's {0} is the
    	/// database, {1} the table and {2} the key column. It needs a parameter named "@" plus that
    	/// key column. A row that was never changed gives a LastSyncReceivedAnchor of 0 through
    	/// COALESCE, and NewSyncReceivedAnchor is the database's current change-tracking version.
    	/// </summary>
    	public const string LastSyncReceivedAnchor_Column = "LastSyncReceivedAnchor";
    	public const string NewSyncReceivedAnchor_Column = "NewSyncReceivedAnchor";
		public const string SelectCacheMachineUidByURL = "SELECT CacheMachineUid FROM ListCacheMachine WHERE URL = @URL AND Inactive = @Inactive";

		/// <summary>
		/// Values for the TransferDirection attribute, compared as exact strings.
		/// </summary>
		public const string TransferDirection_Upload = "Upload";
		public const string TransferDirection_None = "None";
		public const string TransferDirection_Download = "Download";
		/// <summary>
		/// SQL Server reports error number 547 when a statement conflicts with a constraint such as
		/// a foreign key; it is compared against SqlException.Number.
		/// </summary>
		public const int FK_VIOLATION = 547;
    	public const string SqlScript = "SqlScript";
		/// <summary>
		/// Upper bound on parameters per command for the replication code that reads it.
		/// </summary>
		public const int MaxParameters = 500;
        public const string PriorState = "@priorState";
    	/// <summary>
    	/// Parameter names, including the leading '@' that SqlClient expects.
    	/// </summary>
    	public const string SyncLastReceivedAnchor = "@sync_last_received_anchor";
		public const int MaxChangeTrackingContextLength = 128; // This defines the limit which we can use.  

		/// <summary>
		/// Originator Id provided across all sql scripts ran during Upload and Download Replication process.
		/// </summary>
		public const string OriginatorID = "@originator_id";

		/// <summary>
		/// Native T-SQL syntax provided since there are no compatible SqlCloud syntax.
		/// </summary>
		public const string ChangeTrackingContext = "WITH CHANGE_TRACKING_CONTEXT (@originator_id)";

		/// <summary>
		/// ReplicationSource name as created and mapped in SqlCloud.
		/// </summary>

		public const string MaintenanceJob = "Replication::MaintenanceJob111";

    	/// <summary>
		/// ReplicationSource name as created and mapped in SqlCloud.
		/// </summary>
		public const string DownloadJob = "Replication::DownloadJob111111";

		/// <summary>
		/// ReplicationSource name as created and mapped in SqlCloud.
		/// </summary>
		public const string UploadJob = "Replication::UploadJobXX111111";


        #region Delegated from AccessControlUtil
        //  SP to set CONTEXT_INFO with this value to indicate the server is a cache
        public const int _maxChangeTrackingContext = 128;
        #endregion Delegated from AccessControlUtil    

		#endregion

		#endregion

		#region Neo Defined Constants
        /// <summary>
        /// Tags for the SearchJoinTableGroup element and its JoinTable children.
        /// </summary>
        public const string _searchJoinTableGroupElementTag = "SearchJoinTableGroup";
        public const string _joinTableElementTag = "JoinTable";
        public const string _searchByAttributeTag = "SearchBy";
        /// <summary>
        /// Relative to the element that holds SearchJoinTableGroup children, not to the document
        /// root; {0} is the SearchBy value, and the path returns that group's JoinTable elements.
        /// </summary>
        public const string _selectSearchJoinTableGroupByName_XPATH = @"SearchJoinTableGroup[@SearchBy = '{0}']/JoinTable";
        /// <summary>
        /// Sequence value reserved for the root table; it is below any zero-based position.
        /// </summary>
        public const int _rootTableSequence = -1;
    	/// <summary>
    	/// Like _selectUpcastToParentTableElement_XPATH, but it keeps only references whose
    	/// foreignTable equals {0}.
    	/// </summary>
    	public const string _selectUpcastToParentTableElementByReferencedTableName_XPATH = @"tables/table[@UpcastToParentTable = 'True']/parent/reference[@foreignTable = '{0}']";
		/// <summary>
		/// Record-count limit used by the code that reads it.
		/// </summary>
		public const int MaxRecords = 5000;


        #endregion

        #region Neo Scope
        public const string _limitContentSizeSelectByValueOfElementTag = "LimitContentSizeSelectByValueOf";
        /// <summary>
        /// {0} is the table name, and the result is the column elements under its
        /// LimitContentSizeSelectByValueOf element.
        /// </summary>
        public const string _selectLimitContentSizeSelectByValueOf_XPATH = @"tables/table[@name='{0}']/LimitContentSizeSelectByValueOf/column";
        public const string _limitContentSizeSelectByElementTag = "LimitContentSizeSelectBy";
        /// <summary>
        /// Relative path, evaluated from a single table element.
        /// </summary>
        public const string _selectLimitContentSizeSelectBy_XPATH = @"LimitContentSizeSelectBy/column";
        /// <summary>
        /// Uses double quotes in the XPath literal, where the verbatim "" produces one quote; this
        /// selects the same kind of nodes as a single-quoted literal.
        /// </summary>
        public const string _selectLimitContentSizeSelectByTableName_XPATH = @"tables/table[@name=""{0}""]/LimitContentSizeSelectBy/column";
        public const string _limitContentSizeElementTag = "LimitContentSize";
        /// <summary>
        /// The bare [LimitContentSize] predicate selects tables that have a child element with that
        /// name, whatever its content.
        /// </summary>
        public const string _selectLimitContentSize_XPATH = @"tables/table[LimitContentSize]";
        /// <summary>
        /// Names tied to attachment content and its size limit.
        /// </summary>
        public const string _replicationAttachmentSizeKB = "ReplicationAttachmentSizeKB";
        public const string _attachmentContentSize = "AttachmentContentSize";
        public const string _attachmentContent = "AttachmentContent";
        public const string _inkImage = "InkImage";
        #endregion

		#region Delegated from ReplicationMgr
        /// <summary>
        /// Marker text that is later replaced by a table prefix; it must not occur naturally in the
        /// text being processed.
        /// </summary>
        public const string _TABLEPREFIX_HOLDER = "<<<<TABLEPREFIX_HOLDER>>>>";
        /// <summary>
        /// Sentinel sync values: 0 is the starting sync version, -1 marks a first sync and -2 a
        /// missing anchor. The anchor query uses COALESCE to turn NULL into 0, so the two negative
        /// values cannot come from that query and stay distinguishable.
        /// </summary>
        public const long _initialSyncVersion = 0;
        public const long _initialSyncReceivedAnchor = -1;
        public const long _nullSyncReceivedAnchor = -2;
        /// <summary>
        /// Tags of the failed-commit XML. Paired with the XPaths further down, they describe
        /// elements such as FailedToCommitTables/FOREIGNKEY_Constraint/table carrying name, local,
        /// localUid, foreignTable, foreign and foreignUid attributes.
        /// </summary>
        public const string _failedToCommitTablesElementTag = "FailedToCommitTables";
        public const string _failedToCommitTableElementTag = "table";
        public const string _failedToCommitTable_TableNameAttributeTag = "name";
        public const string _failedToCommitTable_ColumnNameAttributeTag = "local";
        public const string _failedToCommitTable_KeyValueAttributeTag = "localUid";
        public const string _failedToCommitTable_ForeignTableNameAttributeTag = "foreignTable";
        public const string _failedToCommitTable_ForeignColumnNameAttributeTag = "foreign";
        public const string _failedToCommitTable_ForeignKeyValueAttributeTag = "foreignUid";
        /// <summary>
        /// Parameter and column names used with the ReplicationFilter table, which stores sync
        /// anchors per cache machine.
        /// </summary>
        public const string _tableName_Parameter = "RF_TableName";
        public const string _keyValue_Parameter = "RF_KeyValue";
        public const string _syncAnchor_TableName = "ReplicationFilter";
        public const string _syncAnchor_SearchColumnName = "RF_CacheMachineUid";
        public const string _isSyncInitialized_Parameter = "RF_IsSyncInitialized";
        /// <summary>
        /// {0} is the parameter name; the path finds the matching parameter element under
        /// tables/parameters.
        /// </summary>
        public const string _parameterName_XPATH = @"tables/parameters/parameter[@name=""{0}""]";
        /// <summary>
        /// A bit value meant for _setContextInfo_FMT below, where it is ORed into the first four
        /// bytes of CONTEXT_INFO.
        /// </summary>
        public const int _patientPurge_CTX = 4; // CACHE node
        /// <summary>
        /// Attribute and element names for the sync-version, variable and dependency sections of
        /// the rule XML.
        /// </summary>
        public const string _mainDBNameAttributeTag = "MainDBName";
        public const string _hasFullReplicatedTablesAttributeTag = "HasFullReplicatedTables";
        public const string _valueAttributeTag = "value";
        public const string _lastSyncReceivedAnchorAttributeTag = "LastSyncReceivedAnchor";
        public const string _lastSyncDateAttributeTag = "LastSyncDate";
        public const string _syncVersionFilterElementTag = "SyncVersionFilter";
        /// <summary>
        /// Selects every SyncVersionFilter element directly under tables.
        /// </summary>
        public const string _syncVersionFilter_XPATH = @"tables/SyncVersionFilter";
        public const string _tableAttributeTag = "tableName";
        public const string _foreignTableAttributeTag = "foreignTableName";
        public const string _localColumnAttributeTag = "localColumn";
        public const string _foreignColumnAttributeTag = "foreignColumn";
        public const string _parameterNameAttributeTag = "parameterName";
        public const string _variablesElementTag = "variables";
        public const string _variableElementTag = "variable";
        public const string _filterNameAttributeTag = "filterName";
        public const string _tablePrefixAttributeTag = "tablePrefix";
        public const string _tablePrefixElementTag = "tablePrefix";
        public const string _variableNameAttributeTag = "variableName";
        public const string _variableTableAttributeTag = "variableTable";
        public const string _parameterElementTag = "parameter";
        /// <summary>
        /// Returns every variable element under tables/variables.
        /// </summary>
        public const string _variable_XPATH = @"tables/variables/variable";
		public const string _dependencyElementTag = "dependency";
        /// <summary>
        /// Returns the dependency elements directly under tables.
        /// </summary>
        public const string _dependency_XPATH = @"tables/dependency";
        /// <summary>
        /// Custom .NET date format with a 24-hour clock and three-digit milliseconds. 'T' is not a
        /// format specifier, so it is copied literally. No time-zone offset is written, so the text
        /// carries no zone.
        /// </summary>
        public const string _dateTimeFMT = "yyyy-MM-ddTHH:mm:ss.fff";
        /// <summary>
        /// {0} is the table and {1} the Sequence value; Sequence is an attribute of the MaxRows
        /// element, not of the table.
        /// </summary>
        public const string _selectMaxRowsToRetryByTableName_XPATH = @"tables/table[@name = '{0}']/MaxRows[@Sequence = '{1}']";
        /// <summary>
        /// Global variant that reads the MaxRows element directly under tables, without a table
        /// name.
        /// </summary>
        public const string _selectMaxRowsToRetry_XPATH = @"tables/MaxRows[@Sequence = '{0}']";
        public const string _hasDownloadAttribute_Parameter = "hasDownloadAttribute";
        public const string _fkConstraintName = "name";
        public const string _filterTableAttributeTag = "filterTable";
        public const string _filterColumnAttributeTag = "filterColumn";
        public const string _filterAttributeAttributeTag = "filterAttribute";

        public const string _objectUidAttributeTag = "ObjectUid";
        /// <summary>
        /// Relative to a single table element; {0} is the constraint name held in the reference's
        /// name attribute.
        /// </summary>
        public const string _select_ForeignKeyByConstraintName_XPATH = @"child/reference[@name=""{0}""]";
        /// <summary>
        /// Finds the table that owns the reference with constraint name {0}, returning the table
        /// element rather than the reference.
        /// </summary>
        public const string _selectTableByConstraintName_XPATH = @"tables/table[child/reference[@name=""{0}""]]";

        /// <summary>
        /// Attribute names for conflict-detail elements: the key and external-id columns with their
        /// values, plus the master server and cache machine involved.
        /// </summary>
        public const string _primaryColumnAttributeTag = "primaryColumn";
        public const string _primaryKeyValueAttributeTag = "primaryKeyValue";
        public const string _externalIdColumnAttributeTag = "externalIdColumn";
        public const string _externalIdValueAttributeTag = "externalIdValue"; 
        public const string _conflictDetailElementTag = "conflictDetail";
        public const string _masterServerNameAttributeTag = "masterServerName";
        public const string _cacheMachineNameAttributeTag = "cacheMachineName";
        public const string _cacheMachineUidAttributeTag = "CacheMachineUid";
        public const string ReplicationConflictMessage = "ReplicationConflictMessage";
        /// <summary>
        /// Attribute naming the columns to ignore when checking conflicts.
        /// </summary>
        public const string _ignoreConflictColumnsAttributeTag = "IgnoreConflictColumns";
        /// <summary>
        /// Setting keys, all prefixed with "Replication.".
        /// </summary>
        public const string _processStatusSetting = "Replication.ProcessStatus";
        public const string _select_ForeignKeyByTableConstraintName_XPATH = @"tables/table[@name=""{0}""]/child/reference[@name=""{1}""]";
        public const string _select_ForeignKeyByTableLocal_XPATH = @"tables/table[@name=""{0}""]/child/reference[@local=""{1}""]";
        public const string _select_ForeignKeyByTableForeignTable_XPATH = @"tables/table[@name=""{0}""]/child/reference[@foreignTable=""{1}""]";
        public const string _select_DependencyByfilterColumn_XPATH = @"tables/dependency[@filterColumn]";
        public const string _STSReconfigInfo = "Replication.STSReconfigInfo";
        public const string _GlobalReplicationComplete = "Replication.GlobalReplicationComplete";
        public const string _IsCacheServer = "Replication.IsCacheServer";

        /// <summary>
        /// Two predicates in a row act as "and": the table must have name {0} and EMRAdminTable
        /// {1}.
        /// </summary>
        public const string _selectEMRAdminTableByTableName_XPATH = @"tables/table[@name = '{0}'][@EMRAdminTable=""{1}""]";

        /// <summary>
        /// value off this attribute must be formated as 
        /// ReplicateIfValue=
        /// @"""Table1.Column2="&lt;Value_ODD>""
        /// + @";Table2.Column5="&lt;Value_EVEN>""
        /// </summary>
        public const string _replicateIfValueAttributeTag = "ReplicateIfValue";
        #endregion

        #region FKViolationExceptionHandler
        
        /// <summary>
        /// Reads the first four bytes of CONTEXT_INFO, using 0 when it is NULL, as an INT and ORs
        /// in {0}. For example, 1 | 4 gives 5, and setting the same bit twice leaves it at 5.
        /// </summary>
        public const string _setContextInfo_FMT = "DECLARE @contextInfo INT\r\nSET @contextInfo = CAST (SUBSTRING (ISNULL (CONTEXT_INFO (), 0), 1, 4) AS INT) | {0}\r\nSET CONTEXT_INFO @contextInfo";

        /// <summary>
        /// XOR flips {0} instead of clearing it. For example, 5 ^ 4 gives 1, but if the bit is
        /// already clear, 1 ^ 4 gives 5, so each reset must follow a matching set.
        /// </summary>
        public const string _resetContextInfo_FMT = "DECLARE @contextInfo INT\r\nSET @contextInfo = CAST (SUBSTRING (ISNULL (CONTEXT_INFO (), 0), 1, 4) AS INT) ^ {0}\r\nSET CONTEXT_INFO @contextInfo";
        #endregion FKViolationExceptionHandler

        #region DeletedObject
        /// <summary>
        /// Names used in the deleted-object and merge XML, whose root element is "root".
        /// </summary>
        public const string _rootElementTag = "root";
        public const string _objectElementTag = "object";
        public const string _mergeItemElementTag = "MergeItem";
        public const string _deleteItemElementTag = "DeleteItem";
        public const string _mergeOriginalNameAttributeTag = "MergeOriginalName";
        public const string _mergeNewObjectUidAttributeTag = "MergeNewObjectUid";
        public const string _mergeNewNameAttributeTag = "MergeNewName";
        public const string _IsDeletedAttributeTag = "IsDeleted";
        /// <summary>
        /// {0} is the IsDeleted value, matched as exact text.
        /// </summary>
        public const string _IsDeleted_XPATH = @"root/object[@IsDeleted=""{0}""]";

        /// <summary>
        /// {0} is inserted as-is between the root tags, so it must already be well-formed XML.
        /// </summary>
        public const string _rootElement_FMT = "<root>\r\n{0}</root>";
        /// <summary>
        /// Empty root document, used when there are no items.
        /// </summary>
        public const string _emptyRootElementTag = @"<root/>";
        public const string _replicationQueueUidAttributeTag = "ReplicationQueueUid";
        #endregion

        #region ExceptionParser
    	
        /// <summary>
        /// Element names that group failed rows by the kind of constraint that rejected them.
        /// </summary>
        public const string _FOREIGNKEYConstraintElementTag = "FOREIGNKEY_Constraint";
        public const string _UniqueIndexConstraintElementTag = "UNIQUEINDEX_Constraint";
        public const string _REFERENCEConstraintElementTag = "REFERENCE_Constraint";
        public const string _MissingDataRowConstraintElementTag = "MissingDataRow_Constraint";
        public const string _indexElementTag = "index";
        /// <summary>
        /// Attribute names attached to those constraint elements.
        /// </summary>
        public const string _personUidAttributeTag = "PersonUid";
        public const string _HasReferencedAttributeTag = "HasReferenced";
        public const string _URLAttributeTag = "URL";
        #endregion

        #region DeleteReplicationTable
    	
        /// <summary>
        /// Flags telling whether the original row and the merge target row exist.
        /// </summary>
        public const string _objectExistAttributeTag = "ObjectExist";
        public const string _mergeNewObjectExistAttributeTag = "MergeNewObjectExist";
        /// <summary>
        /// string.Format does not XML-escape its arguments, so {0} and {1} must not contain quotes,
        /// '&lt;' or '&amp;', or the resulting element will not parse.
        /// </summary>
        public const string _purgeItem_FMT = "\t<object tableName=\"{0}\" ObjectUid=\"{1}\" />\r\n";
        /// <summary>
        /// Path to each object element under DeleteItem.
        /// </summary>
        public const string _selectDeleteItemObjectElement_XPATH = @"root/DeleteItem/object";
        public const string _selectDeleteItemTableElement_XPATH = @"root/DeleteItem/object/table";
        /// <summary>
        /// Relative form, evaluated from a DeleteItem element.
        /// </summary>
        public const string _selectDeleteItemObjectTableElement_XPATH = @"object/table";

        /// <summary>
        /// Wraps pre-formatted table lines in root/DeleteItem/object; {0} is inserted unchanged.
        /// </summary>
        public const string _deleteObjects_FMT = "<root>\r\n\t<DeleteItem>\r\n\t\t<object>\r\n{0}\t\t</object>\r\n\t</DeleteItem>\r\n</root>";
        /// <summary>
        /// Five placeholders: table name, column, value, LastSyncReceivedAnchor and
        /// ReplicationQueueUid.
        /// </summary>
        public const string _deleteObject_FMT = "\t\t\t<table name=\"{0}\" column=\"{1}\" value=\"{2}\" LastSyncReceivedAnchor=\"{3}\" ReplicationQueueUid=\"{4}\" />\r\n";
        /// <summary>
        /// Same as the previous line plus a sixth placeholder, {5}, for the relation attribute.
        /// </summary>
        public const string _deleteObjectWithRelation_FMT = "\t\t\t<table name=\"{0}\" column=\"{1}\" value=\"{2}\" LastSyncReceivedAnchor=\"{3}\" ReplicationQueueUid=\"{4}\" relation=\"{5}\" />\r\n";
        /// <summary>
        /// Wraps {0} in a single object element, adding a line break before the closing tag.
        /// </summary>
        public const string _objectElement_FMT = "\t\t<object>\r\n{0}\r\n\t\t</object>\r\n";
        /// <summary>
        /// Expects {0} to hold complete object elements already.
        /// </summary>
        public const string _deleteItems_FMT = "<root>\r\n\t<DeleteItem>\r\n{0}\t</DeleteItem>\r\n</root>";
        /// <summary>
        /// Produces a DeleteItem fragment without a root, meant to be combined and then wrapped by
        /// _rootElement_FMT.
        /// </summary>
        public const string _deleteItemsWithObjectElementTag_FMT = "\t<DeleteItem>\r\n\t\t<object>\r\n{0}\t\t</object>\r\n\t</DeleteItem>\r\n";
        /// <summary>
        /// Eight placeholders, {0} to {7}, in the attribute order shown; the last two are the
        /// ObjectExist and MergeNewObjectExist values.
        /// </summary>
        public const string _mergeObject_FMT = "\t\t<object ReplicationQueueUid=\"{0}\" tableName=\"{1}\" ObjectUid=\"{2}\" MergeOriginalName=\"{3}\" MergeNewObjectUid=\"{4}\" MergeNewName=\"{5}\" ObjectExist=\"{6}\" MergeNewObjectExist=\"{7}\" />\r\n";

        // Used as SQL command
        public const string _setContextInfoWithOriginatorID_FMT = "DECLARE @fullContextInfo VARBINARY (128)\r\nSET @fullContextInfo = SUBSTRING (CONTEXT_INFO (), 1, 32) + @originator_id\r\nSET CONTEXT_INFO @fullContextInfo\r\n";
        /// <summary>
        /// Attribute name for the relation value written by _deleteObjectWithRelation_FMT.
        /// </summary>
        public const string _relation = "relation";

        public const string _lockAttributeTag = "Lock";
        /// <summary>
        /// Selects only tables whose Lock attribute is exactly 'True'.
        /// </summary>
        public const string _selectTableWithLock_XPATH = "tables/table[@Lock = 'True']";

        /// <summary>
        /// Bit flags: bit 0 means the new row exists and bit 1 the old row, so 0x01 | 0x02 gives
        /// 0x03 for both.
        /// </summary>
        public const int _MergeItem_BothRows_NotExist = 0x00;
        public const int _MergeItem_NewRow_Exist    = 0x01;
        public const int _MergeItem_OldRow_Exist    = 0x02;
        public const int _MergeItem_BothRows_Exist  = 0x03;
        #endregion delete replication table event logging strings

        #region GetRowsWithFKsNotReceived

    	public const string _processorAQNAttributeTag = "ProcessorAQN";
        /// <summary>
        /// Selects tables with a non-empty ProcessorAQN attribute; tables without it are not
        /// returned.
        /// </summary>
        public const string _selectProcessorAQN_XPATH = @"tables/table[@ProcessorAQN != """"]";
        /// <summary>
        /// Default limit on elements processed; the setting key on the next line names a
        /// configurable value.
        /// </summary>
        public const int _maxProcessorElement = 250;
        public const string _MaxProcessorElementToProcess = "Replication.MaxProcessorElementToProcess";
        public const string _rowToFetchFromSqlAttributeTag = "RowToFetchFromSql";
        public const string _recordNoAttributeTag = "recordNo";
        #endregion GetRowsWithFKsNotReceived

        #region GetDeletedObjects

    	
        /// <summary>
        /// Full paths into the failed-commit XML described by the FailedToCommitTables tags above.
        /// </summary>
        public const string _MissingDataRowConstraint_XPATH = @"FailedToCommitTables/MissingDataRow_Constraint/object";
        public const string _UniqueIndexConstraint_XPATH = @"FailedToCommitTables/UNIQUEINDEX_Constraint/table";
        public const string _FOREIGNKEYConstraint_XPATH = @"FailedToCommitTables/FOREIGNKEY_Constraint/table";

        /// <summary>
        /// Attribute name for on-delete behavior.
        /// </summary>
        public const string _onDeleteAttributeTag = "onDelete";
        #endregion

        #region XXXX
        /// <summary>
        /// Default scheduling timer value; no unit is given here.
        /// </summary>
        public const int _defaultReplicationSchedulingTimer = 30;
        /// <summary>
        /// Three placeholders: table name, referenced table and referenced column.
        /// </summary>
        public const string _select_ForeignKeyByTableForeignTableForeign_XPATH = @"tables/table[@name=""{0}""]/child/reference[@foreignTable=""{1}"" and @foreign=""{2}""]";
        #endregion result of migration

        #region Delegate From  NeoSchema and Common

    	// NeoSchema
    	public const string AppointmentTableAttributeTag = "AppointmentTable";
        /// <summary>
        /// Attribute names that identify which table plays each role.
        /// </summary>
        public const string MessageTableAttributeTag = "MessageTable";
        public const string PersonTableAttributeTag = "PersonTable";
        public const string ProviderTableAttributeTag = "ProviderTable";
        public const string UserPRMTableAttributeTag = "UserPRMTable";
        /// <summary>
        /// Fixed default install date text.
        /// </summary>
        public const string _FirstInstallDate = "1980-01-01";

        /// <summary>
        /// Attribute names for a parameter-name suffix and a full-sync flag.
        /// </summary>
        public const string _parameterNameSuffixAttributeTag = "parameterNameSuffix";
        public const string _fullSyncAttributeTag = "fullSync";

		// Common
		public const string _DatabaseElementTag = "Database";
		/// <summary>
		/// {0} is the database name inserted into the message.
		/// </summary>
		public const string _SqlChangeTrackingErrorFTM = "SQL change tracking is not enable in {0} database.";
		/// <summary>
		/// Tags naming version values and last-update data for the common database.
		/// </summary>
		public const string _syncVersionAttributeTag = "syncversion";
		public const string _lastExternalSyncDateAttributeTag = "LastExternalSyncDate";
		public const string _suffixAttributeTag = "Suffix";
		public const string _FDBTableAttributeTag = "FDBTable";
		public const string _FDB_VersionElementTag = "FDB_Version";
		public const string _FDB_Version = "FDB_Version";
		public const string _CommonDB_VersionElementTag = "VersionCommon";
		public const string _CommonDB_Version = "VersionCommon";
		public const string _EnableAttributeTag = "Enable";
		public const string _onCacheMachineAttributeTag = "OnCacheMachine";
		public const string _CommonDB_TableLastUpdate = "TableLastUpdate";

		#endregion

        #region Delegated from ReplicationUtil.cs group by function
		/// <summary>
		/// {0} is the table; the path selects its column elements marked required="True", matched
		/// exactly.
		/// </summary>
		public const string _neverOverrideValue_XPATH = @"tables/table[@name=""{0}""]/column[@required=""True""]";
        /// <summary>
        /// Parameter name with the leading '@'.
        /// </summary>
        public const string _FirstInstallDateParam = "@FirstInstallDate";
        public const string _priorStateAttributeTag = "priorState";
        public const string _maxLastSyncDateSetting = "Replication.MaxLastSyncDateInDays";
        public const string _forcedUploadProcessOrderAttributeTag = "ForcedUploadProcessOrder";
        /// <summary>
        /// Selects tables that have a Patient child element whose filterColumn attribute is exactly
        /// "PatientUid".
        /// </summary>
        public const string _selectTableElementByPatientFilter_XPATH = @"tables/table[Patient/@filterColumn=""PatientUid""]";
        #endregion 

        #region NeverOverrideValueIfValueSetSetting/OverrideQueryHintSetting/AllTablesAttribute/QueryOptimizeOptionAttributeTag
        /// <summary>
        /// Setting keys whose text says "Overwrite" while the C# names say "Override".
        /// </summary>
        public const string NeverOverrideValueIfValueSetSetting = "Replication.NeverOverwriteValueIfValueSet";
        public const string OverrideQueryHintSetting = "Replication.OverwriteQueryHint";
        /// <summary>
        /// Value meaning "all tables"; it is compared as literal text, parentheses included.
        /// </summary>
        public const string _allTablesAttributeValue = "(All)";
        public const string _overrideQueryHintAttributeTag = "OverwriteQueryHint";
        /// <summary>
        /// Timeout value; no unit is given here.
        /// </summary>
        public const int _MaxTimeout = 3636;
        public const string _queryOptimizeOptionAttributeTag = "QueryOptimizeOption";
		#endregion NeverOverrideValueIfValueSetSetting/OverrideQueryHintSetting/AllTablesAttribute/QueryOptimizeOptionAttributeTag

		#region additional filter group??
        public const string _additionalFilterElementTag = "AdditionalFilter";
        /// <summary>
        /// {0} is the table; the path selects AdditionalFilter elements whose tableName matches it.
        /// </summary>
        public const string _select_AdditionalFilterByTable_XPATH = @"tables/AdditionalFilter[@tableName=""{0}""]";
		#endregion result of migration

		#region LimitContentSizeSelectBy 
        /// <summary>
        /// Four placeholders: {0} is a table to exclude, {1} a LimitContentSizeSelectBy column
        /// name, {2} the referenced table and {3} the local column of a child reference. A table
        /// must meet all three conditions to be selected.
        /// </summary>
        public const string _selectLimitContentSizeSelectBy_Foreign_XPATH = @"tables/table[not(@name=""{0}"") and LimitContentSizeSelectBy/column[@name=""{1}""] and child/reference[@foreignTable=""{2}"" and @local=""{3}""]]";
        /// <summary>
        /// {0} is the table and {1} the column inside the LimitContentSizeSelectByValueOf section.
        /// </summary>
        public const string _selectLimitContentSizeSelectByValueOfFormatSTR_XPATH = @"tables/LimitContentSizeSelectByValueOf/table[@name=""{0}""]/column[@name=""{1}""]";

		#endregion end of LimitContentSizeSelectBy 

		#region import export common const variables

		/// <summary>
		/// Display names containing spaces, used as table names for process-start entries.
		/// </summary>
		public const string _StartUploadProcess_TableName = "Start Upload Process";
		public const string _StartDownloadProcess_TableName = "Start Download Process";
		public const string _StartPatientPurgeProcess_TableName = "Start Patient Purge Process";
        #endregion

		#region get update table serialization
        /// <summary>
        /// Element names used when serializing update tables.
        /// </summary>
        public const string _ExcludeRowIfValueSetElementTag = "ExcludeRowIfValueSet";

        public const string _foreign_keyElementTag = "foreign-key";
        public const string _DBElementTag = "database";
        
		#endregion end of get update table serialization

        #region update APVersion CommonDB_Version FDB_Version

        /// <summary>
        /// Tags and category values for update information; category values contain spaces and must
        /// match exactly.
        /// </summary>
        public const string _UpdateInfoElementTag = "UpdateInfo";
        public const string _UpdateElementTag = "Update";
        public const string _UpdateCategoryAttributeTag = "UpdateCategory";
        public const string _LastUpdateDateAttributeTag = "LastUpdateDate";
        public const string _ProductCommon = "ProductCommon";
        public const string _UpdateCategory_FDBVersion = "FDB_Version";
        public const string _UpdateCategory_ICD9Updates = "ICD9 Updates";
        public const string _UpdateCategory_ICD10Updates = "ICD10 Updates";
        public const string _UpdateCategory_ProcedureCodeUpdates = "Procedure Code Updates";
        public const string _UpdateCategory_VersionCommon = "VersionCommon";
		public const string _DateTimeValue = "DateTimeValue";
        /// <summary>
        /// Element name and path for the formulary filter under tables.
        /// </summary>
        public const string _FormularyAdditionalFilterElementTag = "FormularyAdditionalFilter";
        public const string _FormularyAdditionalFilter_XPATH = @"tables/FormularyAdditionalFilter";

        #endregion

        #region Import export group
        /// <summary>
        /// Names for the import/export filter and file list XML.
        /// </summary>
        public const string _filterColumnValueAttributeTag = "filterColumnValue";
        public const string _filterElementTag = "filter";
        /// <summary>
        /// File extensions, each including the leading dot.
        /// </summary>
        public const string _compressedFileName_Extension = ".7z";
		public const string _filesElementTag = "files";
        public const string _fileElementTag = "file";
        public const string _processedAttributeTag = "Processed";
        /// <summary>
        /// This directory will be local under servertemp
        /// </summary>
        public const string _DownloadDirectory = "Replication_Download";
        /// <summary>
        /// Attribute names for the export, import and general stored procedures of a process.
        /// </summary>
        public const string _exportProcessSPAttributeTag = "ExportProcessSP";
        public const string _importProcessSPAttributeTag = "ImportProcessSP";
        public const string _processSPAttributeTag = "ProcessSP";
        public const string _CompressedFileNameAttributeTag = "CompressedFileName";
        public const string _formatFile_Extension = ".fmt";
        public const string _dataFile_Extension = ".dat";
        public const string _CommonDatabaseParameterName = "CommonDatabase";

        public const string _ProcessorsElementTag = "Processors";
        public const string _ProcessorElementTag = "Processor";
        public const string _ProcessorSPAttributeTag = "ProcessorSP";

        /// <summary>
        /// Default start time in "HH:mm:ss.fff" form.
        /// </summary>
        public const string _DownloadStartAt_Default = "00:00:00.000";
        /// <summary>
        /// Defaults for the compressed file; no unit is stated for the size.
        /// </summary>
        public const int    _compressedFileSize_Default = 512000;
        public const string _CompressedFileName_Default = "Replication_ExportData.7z";
        
        public const string _LastDownloadedDateAttributeTag = "LastDownloadedDate";
        public const string _PriorityAttributeTag = "Priority";
        /// <summary>
        /// Read-size limit for data.
        /// </summary>
        public const int _MaxDataLenghtToRead = 4096;

        public const string _DownloadTypeAttributeTag = "DownloadType";
        public const string _CreationTimeUtcAttributeTag = "CreationTimeUtc";
        /// <summary>
        /// Default retry interval, paired with the attribute name on the next line.
        /// </summary>
        public const int _RetryDownloadFailureInterval = 2;
        public const string _RetryDownloadFailureIntervalAttributeTag = "RetryDownloadFailureInterval";
        /// <summary>
        /// Placeholder date text.
        /// </summary>
        public const string _InvalidDate = "1980/01/01";
        /// <summary>
        /// Task name for starting the download.
        /// </summary>
        public const string _StartDownloadTask = "StartDownload";

		#endregion

        #region PurgeMaster
        /// <summary>
        /// Element name for the content-size filter.
        /// </summary>
        public const string _LimitContentSizeFilterElementTag = "LimitContentSizeFilter";
        #endregion

		#region connectionManager
		/// <summary>
		/// Status element with upload and download total attributes.
		/// </summary>
		public const string _ReplicationStatusElementTag = "ReplicationStatus";
        public const string _UploadTotalAttributeTag = "UploadTotal";
        public const string _DownloadTotalAttributeTag = "DownloadTotal";
        #endregion

        #region ReplicationAdmin
        /// <summary>
        /// Names for the override-value XML and its sort and search attributes.
        /// </summary>
        public const string _NeverOverrideValueIfValueSetElementTag = "NeverOverrideValueIfValueSet";
    	public const string _sortColumnAttributeTag = "sortColumn";
    	public const string _sortByAttributeTag = "sortBy";
        public const string _OverrideValuesElementTag = "OverrideValues";
        public const string _OverrideValueElementTag = "OverrideValue";
        public const string _oldValueAttributeTag = "oldValue";
        public const string _newValueAttributeTag = "newValue";
        /// <summary>
        /// Relative path returning each OverrideValue element under OverrideValues.
        /// </summary>
        public const string SelectOverrideValue_XPATH = @"OverrideValues/OverrideValue";
        public const string _searchColumnAttributeTag = "searchColumn";
        public const string _searchValueAttributeTag = "searchValue";
        public const string _valueColumnAttributeTag = "valueColumn";
        /// <summary>
        /// Parameter names, including the leading '@'.
        /// </summary>
        public const string _OldValueParameter = "@OldValue";
        public const string _NewValueParameter = "@NewValue";
        public const string DisplayOrderColumn = "DisplayOrder";
        /// <summary>
        /// Relative to the element holding the reference elements; {0} is the searchValue to match.
        /// </summary>
        public const string _selectNeverOverrideValueIfValueSetReferenceBySearchValue_XPATH = @"reference[@searchValue = ""{0}""]";
        /// <summary>
        /// Attribute names for the comparison operators applied to the old and new values.
        /// </summary>
        public const string _oldValueOperatorAttributeTag = "oldValueOperator";
        public const string _newValueOperatorAttributeTag = "newValueOperator";
        #endregion

        #region handle client import/export process
        /// <summary>
        /// Attribute and value names for range checks and purge dates.
        /// </summary>
        public const string _ExcludedRangeCheckAttributeTag = "ExcludedRangeCheck";
		public const string _PurgeDate = "PurgeDate";

		/// <summary>
		/// Element and attribute names for serializing a SQL command. The attribute names match the
		/// SqlCommand and SqlParameter properties they describe, such as CommandText, SqlDbType,
		/// Direction, Precision, Size, Scale and Value.
		/// </summary>
		public const string _SqlCommandElementTag = "SqlCommand";
		public const string _SqlParametersElementTag = "SqlParameters";
		public const string _SqlParameterElementTag = "SqlParameter";
		public const string _SqlParameterCommandTextAttributeTag = "CommandText";
		public const string _SqlParameterCommandTimeoutAttributeTag = "CommandTimeout";
		public const string _SqlParameterCommandTypeAttributeTag = "CommandType";
		public const string _SqlParameterParameterNameAttributeTag = "ParameterName";
		public const string _SqlParameterSqlDbTypeAttributeTag = "SqlDbType";
		public const string _SqlParameterDbTypeAttributeTag = "DbType";
		public const string _SqlParameterDirectionAttributeTag = "Direction";
		public const string _SqlParameterPrecisionAttributeTag = "Precision";
		public const string _SqlParameterSizeAttributeTag = "Size";
		public const string _SqlParameterScaleAttributeTag = "Scale";
		public const string _SqlParameterValueAttributeTag = "Value";
		#endregion
    }
}
