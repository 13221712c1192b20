/*
 * Tracks, for each replicated common-database table, when it was last synced and whether that sync
 * has caught up with the cache machine's own version timestamps, and uses this to decide when the
 * cache database's version rows may be raised. Load takes the master server's version XML from the
 * caller and reads the cache machine's version XML from its database. It then parses a date for
 * five categories on both sides, builds or refreshes one entry per table from a <tables> XML, and
 * runs UpdateCommonDB. Add refreshes a single entry when a table finishes copying. When a
 * category's master date is newer and every entry in it is complete, the master row is written to
 * the cache database and the configured processors for that category's tables run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using log4net;

using cyviRix.Framework.Context;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Replication;
using cyviRix.Framework.Interfaces;

namespace cyviRix.Framework.Replication
{
	/// <summary>
	/// Load and Add look an entry up by table name and update it in place before adding, so they
	/// keep one entry per name.
	/// </summary>
	public class CommonDBUpdateInfos : List<CommonDBUpdateInfo>, IDisposable
	{
		/// <summary>
		/// Attribute that the XPath template below filters ProductCommon rows by.
		/// </summary>
		protected const string _ParameterNameAttributeTag = "ParameterName";
		protected const string _ProductCommonParameterName_XPath = "table/ProductCommon[@ParameterName=\"{0}\"]";

		/// <summary>
		/// Master-side XML and timestamps, copied from Load's arguments; each timestamp stays null
		/// when its XML is missing or does not parse.
		/// </summary>
		protected string _MasterServerFDBVersionXML;
		protected DateTime? _MasterServerFDBLastUpdate;
		protected string _MasterServerCommonDB_VersionXML;
		protected DateTime? _MasterServerCommonDB_VersionLastUpdate;
		protected string _MasterServerProductCommonXML;
		protected DateTime? _MasterServerProductCommonICD9LastUpdate;
		protected DateTime? _MasterServerProductCommonICD10LastUpdate;
		protected DateTime? _MasterServerProductCommonProcedureCodeLastUpdate;

		/// <summary>
		/// Cache-side XML and timestamps, read from the cache server's database by
		/// GetCommonDBVersion and compared with the master values to decide which categories may be
		/// raised.
		/// </summary>
		protected string _CacheMachineFDBVersionXML;
		protected DateTime? _CacheMachineFDBLastUpdate;
		protected string _CacheMachineCommonDB_VersionXML;
		protected DateTime? _CacheMachineCommonDB_VersionLastUpdate;
		protected string _CacheMachineProductCommonXML;
		protected DateTime? _CacheMachineProductCommonICD9LastUpdate;
		protected DateTime? _CacheMachineProductCommonICD10LastUpdate;
		protected DateTime? _CacheMachineProductCommonProcedureCodeLastUpdate;

		/// <summary>
		/// Empty strings and null timestamps keep IsValid false until both sides have been loaded.
		/// </summary>
		public CommonDBUpdateInfos()
		{
			_MasterServerFDBVersionXML = string.Empty;
			_MasterServerFDBLastUpdate = null;
			_MasterServerCommonDB_VersionXML = string.Empty;
			_MasterServerCommonDB_VersionLastUpdate = null;
			_MasterServerProductCommonXML = string.Empty;
			_MasterServerProductCommonICD9LastUpdate = null;
			_MasterServerProductCommonICD10LastUpdate = null;
			_MasterServerProductCommonProcedureCodeLastUpdate = null;

			_CacheMachineFDBVersionXML = string.Empty;
			_CacheMachineFDBLastUpdate = null;
			_CacheMachineCommonDB_VersionXML = string.Empty;
			_CacheMachineCommonDB_VersionLastUpdate = null;
			_CacheMachineProductCommonXML = string.Empty;
			_CacheMachineProductCommonICD9LastUpdate = null;
			_CacheMachineProductCommonICD10LastUpdate = null;
			_CacheMachineProductCommonProcedureCodeLastUpdate = null;
		}

		/// <summary>
		/// Order matters: master timestamps are parsed, the cache side is read, entries are built
		/// from tableLastUpdateXML, and only then does UpdateCommonDB run, since it compares both
		/// sides and checks each entry's completion flag.
		/// </summary>
		public void Load(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, string FDB_VersionXML, string CommonDB_VersionXML, string ProductCommonXML, string tableLastUpdateXML, ILog logger)
		{
			if (isUpload)
			{ // Init values only if not upload from Cache to Master. Another words, if no shared database.
				return;
			}

			_MasterServerFDBVersionXML = FDB_VersionXML;
			_MasterServerCommonDB_VersionXML = CommonDB_VersionXML;
			_MasterServerProductCommonXML = ProductCommonXML;

			// Each parser leaves its out value null if the XML is empty, does not start with
			// <table>, or lacks a parseable date.
			FDB_LastUpdate(_MasterServerFDBVersionXML, out _MasterServerFDBLastUpdate, logger);
			CommonDB_LastUpdate(_MasterServerCommonDB_VersionXML, out _MasterServerCommonDB_VersionLastUpdate, logger);
			ProductCommon_LastUpdate(_MasterServerProductCommonXML, out _MasterServerProductCommonICD9LastUpdate, out _MasterServerProductCommonICD10LastUpdate, out _MasterServerProductCommonProcedureCodeLastUpdate, logger);

			// Get cache machine's FDB version
			GetCommonDBVersion(servers.CacheServer.PrmDatabase, cacheMachineUid, true, logger);

			// Without a <tables> document no entry is built and UpdateCommonDB is not reached, so
			// no version row is raised on this call.
			if (string.IsNullOrEmpty(tableLastUpdateXML) || !tableLastUpdateXML.StartsWith("<tables>"))
			{
				return;
			}

			// Any failure below, including a null cache timestamp for a table's category, which
			// makes GetLastUpdate throw, is logged by the catch and stops both the remaining
			// tables and the version updates.
			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(tableLastUpdateXML);
				List<XmlElement> xmlTableUpdates = xmlDoc.SelectNodes("tables/table").OfType<XmlElement>().ToList();

				// A <tables> root with no table children returns here, before UpdateCommonDB.
				if (xmlTableUpdates == null || xmlTableUpdates.Count() <= 0)
				{
					return;
				}

				foreach (XmlElement tableUpdate in xmlTableUpdates)
				{
					string tableName = tableUpdate.GetAttribute("name");
					DateTime? tablelastExternalUpload = null;
					CommonDBUpdateInfo commonDBUpdateInfo;
					// A missing, empty or unparseable LastExternalSyncDate leaves the sync date
					// null, which counts as not complete below.
					if (tableUpdate.HasAttribute("LastExternalSyncDate") && !string.IsNullOrEmpty(tableUpdate.GetAttribute("LastExternalSyncDate")))
					{
						DateTime lastExternalSyncDate;
						if (DateTime.TryParse(tableUpdate.GetAttribute("LastExternalSyncDate"), out lastExternalSyncDate))
						{
							tablelastExternalUpload = lastExternalSyncDate;
						}
					}

					// Table names are matched case-sensitively with string.Equals.
					commonDBUpdateInfo = this.FirstOrDefault(s => s.TableName.Equals(tableName));

					string updateCategory = GetUpdateCategory(tableName);

					// Picks the cache timestamp of the table's category; .Value inside
					// GetLastUpdate throws if that timestamp was not parsed.
					DateTime cacheMachineLastUpdate = GetLastUpdate(updateCategory, _CacheMachineFDBLastUpdate, _CacheMachineCommonDB_VersionLastUpdate, _CacheMachineProductCommonICD9LastUpdate, _CacheMachineProductCommonICD10LastUpdate, _CacheMachineProductCommonProcedureCodeLastUpdate);
					// Complete only when the cache is at or past the external sync. Example: sync
					// at 8 and cache at 10 gives true; sync at 12 and cache at 10 gives false; no
					// sync gives false.
					bool updateComplete = tablelastExternalUpload.HasValue && cacheMachineLastUpdate >= tablelastExternalUpload;

					// With no sync date, the category's cache timestamp stands in as the entry's
					// date, while UpdateComplete stays false.
					if (!tablelastExternalUpload.HasValue)
					{
						tablelastExternalUpload = cacheMachineLastUpdate;
					}

					// Unlike Add, Load stores the sync date whenever one exists, even for an entry
					// that is complete.
					if (commonDBUpdateInfo != null)
					{
						commonDBUpdateInfo.LastUpdate = tablelastExternalUpload.Value;
						commonDBUpdateInfo.UpdateComplete = updateComplete;
					}
					else
					{
						commonDBUpdateInfo = new CommonDBUpdateInfo(tableName, updateCategory, tablelastExternalUpload.Value, updateComplete);
						this.Add(commonDBUpdateInfo);
					}
				}

				// update common and FDB data
				UpdateCommonDB(servers, cacheMachineUid, isUpload, logger);
			}
			catch (Exception e)
			{
				Logging.LogError(logger, "Unable to load FDBVersionXML or FDB table last update.", e);
			}
		}

		/// <summary>
		/// Returns the stored LastUpdate unless the entry is complete and dated later than the
		/// cache timestamp of its category; unknown tables give null.
		/// </summary>
		public DateTime? GetLastUpdate(string tableName)
		{
			CommonDBUpdateInfo commonDBUpdateInfo = this.FirstOrDefault(s => s.TableName.Equals(tableName));

			if (commonDBUpdateInfo != null)
			{
				DateTime machineLastUpdate = GetLastUpdate(commonDBUpdateInfo.UpdateCategory, _CacheMachineFDBLastUpdate, _CacheMachineCommonDB_VersionLastUpdate, _CacheMachineProductCommonICD9LastUpdate, _CacheMachineProductCommonICD10LastUpdate, _CacheMachineProductCommonProcedureCodeLastUpdate);

				// Example: an incomplete entry always returns its date; a complete entry dated 10
				// returns 10 when the cache is at 10 or later, and null when the cache is at 9.
				if (!commonDBUpdateInfo.UpdateComplete || commonDBUpdateInfo.LastUpdate <= machineLastUpdate)
				{
					return commonDBUpdateInfo.LastUpdate;
				}
			}

			return null;
		}

		public bool IsUpdateCompleted(string tableName)
		{
			bool isUpdateCompleted = false;
			CommonDBUpdateInfo commonDBUpdateInfo = this.FirstOrDefault(s => s.TableName.Equals(tableName));

			if (commonDBUpdateInfo != null)
			{
				DateTime machineLastUpdate = GetLastUpdate(commonDBUpdateInfo.UpdateCategory, _CacheMachineFDBLastUpdate, _CacheMachineCommonDB_VersionLastUpdate, _CacheMachineProductCommonICD9LastUpdate, _CacheMachineProductCommonICD10LastUpdate, _CacheMachineProductCommonProcedureCodeLastUpdate);

				// The table counts as complete if it was flagged so, or if its recorded date is at
				// or before the cache timestamp. An entry that took the cache timestamp as its
				// fallback therefore passes the date test.
				if (commonDBUpdateInfo.UpdateComplete || commonDBUpdateInfo.LastUpdate <= machineLastUpdate)
				{
					isUpdateCompleted = true;
				}
			}

			return isUpdateCompleted;
		}

		/// <summary>
		/// Records one table's state after a copy. Nothing happens on upload, before Load has
		/// filled all six XML strings, for tables the replication rules do not list as common DB
		/// tables, or while lastCopiedObject is not the GuidDone marker.
		/// </summary>
		public void Add(IDBContext dbContext, Guid cacheMachineUid, bool isUpload, string tableName, object lastCopiedObject, DateTime? lastExternalSyncDate, ILog logger)
		{
			if (isUpload || !IsValid) return;
			if (!ReplicationRuleConfig.IsCommonDBTableElement(tableName)) return;
			// lastCopiedObject must be non-null here, because Equals is called on it.
			if (!lastCopiedObject.Equals(ReplicationConstants.GuidDone)) return;

			string updateCategory = GetUpdateCategory(tableName);
			DateTime systemLastUpdate = GetLastUpdate(updateCategory,
				_CacheMachineFDBLastUpdate,
				_CacheMachineCommonDB_VersionLastUpdate,
				_CacheMachineProductCommonICD9LastUpdate,
				_CacheMachineProductCommonICD10LastUpdate,
				_CacheMachineProductCommonProcedureCodeLastUpdate);

			// Example with the cache at 10: sync at 8 gives complete and stores 10; sync at 12
			// gives incomplete and stores 12; no sync gives incomplete and stores 10.
			bool updateComplete = lastExternalSyncDate.HasValue ? systemLastUpdate >= lastExternalSyncDate.Value : false;
			systemLastUpdate = updateComplete ? systemLastUpdate : (lastExternalSyncDate ?? systemLastUpdate);

			// Updates an existing entry in place so each table keeps a single entry.
			CommonDBUpdateInfo commonDBUpdateInfo = this.FirstOrDefault(s => s.TableName.Equals(tableName));
			if (commonDBUpdateInfo == null)
			{
				commonDBUpdateInfo = new CommonDBUpdateInfo(tableName, updateCategory, systemLastUpdate, updateComplete);
				this.Add(commonDBUpdateInfo);
			}
			else
			{
				commonDBUpdateInfo.LastUpdate = systemLastUpdate;
				commonDBUpdateInfo.UpdateComplete = updateComplete;
			}
		}

		/// <summary>
		/// IsValid needs all six XML strings, so this does nothing until Load has read both sides.
		/// The five categories run in a fixed order, and an exception thrown by one stops the later
		/// ones.
		/// </summary>
		public void UpdateCommonDB(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, ILog Logger)
		{
			if (isUpload || !IsValid) return;

			UpdateFDBVersion(servers, cacheMachineUid, isUpload, Logger);
			UpdateCommonDB_Version(servers, cacheMachineUid, isUpload, Logger);
			UpdateProductCommonICD9(servers, cacheMachineUid, isUpload, Logger);
			UpdateProductCommonICD10(servers, cacheMachineUid, isUpload, Logger);
			UpdateProductCommonProcedureCodeUpdates(servers, cacheMachineUid, isUpload, Logger);
		}

		/// <summary>
		/// Concatenates each entry's XML inside one &lt;tables&gt; root, and Distinct drops
		/// identical fragments. An empty list gives an empty string, which also keeps Aggregate
		/// from running on an empty sequence, where it would throw.
		/// </summary>
		public string ToXML()
		{
			string returnXML = string.Empty;

			if (this.Count > 0)
			{
				returnXML =
					string.Format("<tables>{0}</tables>",
						this.Select(s => s.ToXML())
						.Distinct()
						.Aggregate((current, next) => current + next));
			}

			return returnXML;
		}

		/// <summary>
		/// True only when all six version XML strings are non-empty; it does not check that their
		/// timestamps parsed.
		/// </summary>
		protected bool IsValid
		{
			get
			{
				return !string.IsNullOrEmpty(_MasterServerFDBVersionXML)
					&& !string.IsNullOrEmpty(_CacheMachineFDBVersionXML)
					&& !string.IsNullOrEmpty(_MasterServerCommonDB_VersionXML)
					&& !string.IsNullOrEmpty(_CacheMachineCommonDB_VersionXML)
					&& !string.IsNullOrEmpty(_MasterServerProductCommonXML)
					&& !string.IsNullOrEmpty(_CacheMachineProductCommonXML)
				;
			}
		}

		/// <summary>
		/// Reads the cache machine's three version XML strings straight into the cache fields, then
		/// parses their timestamps; the isUpload argument is passed on to GetCommonDB_Version
		/// unchanged.
		/// </summary>
		protected void GetCommonDBVersion(IDBContext dbContext, Guid cacheMachineUid, bool isUpload, ILog logger)
		{
			string tablesWithLastUpdate = string.Empty;

			// Up to five attempts: HandleRetry decides whether an error is retried, and otherwise
			// it is rethrown. A success breaks out; if all five attempts are retried, the loop
			// ends and parsing uses whatever the fields then hold.
			for (int retry = 0; retry < 5; retry++)
			{
				try
				{
					using (ReplicationUtilities replicationUtilities = new ReplicationUtilities())
					{
						replicationUtilities.GetCommonDB_Version(dbContext, Environment.MachineName, cacheMachineUid, isUpload, out _CacheMachineFDBVersionXML, out _CacheMachineCommonDB_VersionXML, out _CacheMachineProductCommonXML, out tablesWithLastUpdate);
					}
				}
				catch (Exception e)
				{
					if (ReplicationExceptionUtil.HandleRetry(e, retry)) continue;
					throw;
				}

				break;
			}

			FDB_LastUpdate(_CacheMachineFDBVersionXML, out _CacheMachineFDBLastUpdate, logger);
			CommonDB_LastUpdate(_CacheMachineCommonDB_VersionXML, out _CacheMachineCommonDB_VersionLastUpdate, logger);
			ProductCommon_LastUpdate(_CacheMachineProductCommonXML, out _CacheMachineProductCommonICD9LastUpdate, out _CacheMachineProductCommonICD10LastUpdate, out _CacheMachineProductCommonProcedureCodeLastUpdate, logger);
		}

		/// <summary>
		/// Sets LastUpdate to the LastModifiedDate of table/FDB_Version. It is null when the string
		/// is empty, does not start with &lt;table&gt;, has no such element or has an unparseable
		/// date; XML errors are logged, not thrown.
		/// </summary>
		protected void FDB_LastUpdate(string FDBVersionXML, out DateTime? LastUpdate, ILog logger)
		{
			LastUpdate = null;

			if (!string.IsNullOrEmpty(FDBVersionXML) && FDBVersionXML.StartsWith("<table>"))
			{
				XmlDocument xmlDoc = new XmlDocument();

				try
				{
					xmlDoc.LoadXml(FDBVersionXML);

					XmlElement xmlElement = (XmlElement)xmlDoc.SelectSingleNode("table/FDB_Version");

					DateTime masterDBLastUpdate;
					// TryParse reads the date using the current culture's formats.
					if (xmlElement != null && DateTime.TryParse(xmlElement.GetAttribute("LastModifiedDate"), out masterDBLastUpdate))
					{
						LastUpdate = masterDBLastUpdate;
					}
				}
				catch (Exception exc)
				{
					Logging.LogError(logger, "Unable to parse FDBVersionXML", exc);
				}
				finally
				{
					xmlDoc = null;
				}
			}
		}

		/// <summary>
		/// Same scheme as FDB_LastUpdate, reading LastModifiedDate from table/VersionCommon.
		/// </summary>
		protected void CommonDB_LastUpdate(string CommonDB_VersionXML, out DateTime? LastUpdate, ILog logger)
		{
			LastUpdate = null;

			if (!string.IsNullOrEmpty(CommonDB_VersionXML) && CommonDB_VersionXML.StartsWith("<table>"))
			{
				XmlDocument xmlDoc = new XmlDocument();

				try
				{
					xmlDoc.LoadXml(CommonDB_VersionXML);

					XmlElement xmlElement = (XmlElement)xmlDoc.SelectSingleNode("table/VersionCommon");

					DateTime masterDBLastUpdate;
					if (xmlElement != null && DateTime.TryParse(xmlElement.GetAttribute("LastModifiedDate"), out masterDBLastUpdate))
					{
						LastUpdate = masterDBLastUpdate;
					}
				}
				catch (Exception exc)
				{
					Logging.LogError(logger, "Unable to parse CommonDB_VersionXML", exc);
				}
				finally
				{
					xmlDoc = null;
				}
			}
		}

		/// <summary>
		/// Reads the DateTimeValue of three ProductCommon rows, each chosen by ParameterName. Each
		/// out value is set on its own, so a missing row nulls only its own value, while an XML
		/// load error is logged and leaves all three null.
		/// </summary>
		protected void ProductCommon_LastUpdate(string ProductCommonXML, out DateTime? ICD9LastUpdate, out DateTime? ICD10LastUpdate, out DateTime? ProcedureCodeLastUpdate, ILog logger)
		{
			ICD9LastUpdate = null;
			ICD10LastUpdate = null;
			ProcedureCodeLastUpdate = null;

			if (!string.IsNullOrEmpty(ProductCommonXML) && ProductCommonXML.StartsWith("<table>"))
			{
				XmlDocument xmlDoc = new XmlDocument();

				try
				{
					xmlDoc.LoadXml(ProductCommonXML);

					DateTime parsedDateTime;

					// get ICD9 Version
					string productCommonXPath = string.Format(_ProductCommonParameterName_XPath, "ICD9 Updates");
					XmlElement xmlElement = (XmlElement)xmlDoc.SelectSingleNode(productCommonXPath);

					if (xmlElement != null && DateTime.TryParse(xmlElement.GetAttribute("DateTimeValue"), out parsedDateTime))
					{
						ICD9LastUpdate = parsedDateTime;
					}

					// get ICD10 Version
					productCommonXPath = string.Format(_ProductCommonParameterName_XPath, "ICD10 Updates");
					xmlElement = (XmlElement)xmlDoc.SelectSingleNode(productCommonXPath);

					if (xmlElement != null && DateTime.TryParse(xmlElement.GetAttribute("DateTimeValue"), out parsedDateTime))
					{
						ICD10LastUpdate = parsedDateTime;
					}

					// get Procedure Code Version
					productCommonXPath = string.Format(_ProductCommonParameterName_XPath, "Procedure Code Updates");
					xmlElement = (XmlElement)xmlDoc.SelectSingleNode(productCommonXPath);

					if (xmlElement != null && DateTime.TryParse(xmlElement.GetAttribute("DateTimeValue"), out parsedDateTime))
					{
						ProcedureCodeLastUpdate = parsedDateTime;
					}
				}
				catch (Exception exc)
				{
					Logging.LogError(logger, "Unable to parse ProductCommonXML", exc);
				}
				finally
				{
					xmlDoc = null;
				}
			}
		}

		/// <summary>
		/// Maps a table to one of five category strings using the common DB table elements of the
		/// replication rules; a table that is not configured, or matches none of the tests, falls
		/// back to VersionCommon.
		/// </summary>
		protected string GetUpdateCategory(string tableName)
		{
			string updateCategory = "VersionCommon";
			List<XmlElement> commonDBReplicationTablesConfig = ReplicationRuleConfig.GetCommonDBTableElements();
			XmlElement tableConfig = null;

			if (commonDBReplicationTablesConfig != null && commonDBReplicationTablesConfig.Count() > 0)
			{
				tableConfig = commonDBReplicationTablesConfig.FirstOrDefault(s => s.GetAttribute("name").Equals(tableName));

				if (tableConfig != null)
				{
					bool fdbTable;
					// The FDBTable flag is tested first, so an FDB table whose name also matches a
					// later test still maps to FDB_Version; bool.TryParse accepts true in any
					// letter case.
					if (tableConfig.HasAttribute("FDBTable") && bool.TryParse(tableConfig.GetAttribute("FDBTable"), out fdbTable) && fdbTable)
					{
						// no calculation needed for FDB tables since they get everything they need from the FDB replication
						updateCategory = "FDB_Version";
					}
					else if (tableConfig.GetAttribute("name").StartsWith("IMO_ICD"))
					{
						//Set to ICD10 if the table is the IMO
						updateCategory = "ICD10 Updates";
					}
					else if (tableConfig.GetAttribute("name").Equals("MasterDiagnosis"))
					{
						//Set to ICD9 if the table is the MasterDiagnosis
						updateCategory = "ICD9 Updates";
					}
					else if (tableConfig.GetAttribute("name").Equals("MasterProcedure"))
					{
						//Set to Procedure Code Updates if the table is the MasterProcedure
						updateCategory = "Procedure Code Updates";
					}
				}
			}

			return updateCategory;
		}

		/// <summary>
		/// Returns the timestamp for the category, and any unknown category string falls to the
		/// VersionCommon timestamp. A null timestamp makes .Value throw InvalidOperationException.
		/// </summary>
		protected DateTime GetLastUpdate(string updateCategory,
			DateTime? FDBLastUpdate,
			DateTime? CommonDBLastUpdate,
			DateTime? ICD9LastUpdate,
			DateTime? ICD10LastUpdate,
			DateTime? ProcedureCodeLastUpdate)
		{
			switch (updateCategory)
			{
				case "FDB_Version":
					return FDBLastUpdate.Value;
				case "ICD9 Updates":
					return ICD9LastUpdate.Value;
				case "ICD10 Updates":
					return ICD10LastUpdate.Value;
				case "Procedure Code Updates":
					return ProcedureCodeLastUpdate.Value;
				case "VersionCommon":
				default:
					return CommonDBLastUpdate.Value;
			}
		}

		/// <summary>
		/// Raises the cache's FDB version row to the master's only when the master timestamp is
		/// strictly newer; equal timestamps do nothing.
		/// </summary>
		protected void UpdateFDBVersion(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, ILog logger)
		{
			if (_MasterServerFDBLastUpdate.Value > _CacheMachineFDBLastUpdate.Value)
			{
				// The version is raised only when every tracked entry that belongs to
				// FDB_Version is complete. An empty list also passes, because All is true on an
				// empty sequence.
				bool shouldUpdateFDBVersion = this.Where(s => s.UpdateCategory.Equals("FDB_Version")).All(s => s.UpdateComplete);

				if (shouldUpdateFDBVersion)
				{
					for (int retry = 0; retry < 5; retry++)
					{
						try
						{
							using (ReplicationUtilities replicationUtilities = new ReplicationUtilities())
							{
								// Writes the whole master FDB version XML to the cache server's
								// database.
								replicationUtilities.UpdateFDBVersion(servers.CacheServer.PrmDatabase, Environment.MachineName, _MasterServerFDBVersionXML);
							}
						}
						catch (Exception e)
						{
							// Every failed attempt is logged before HandleRetry decides whether to
							// retry.
							Logging.LogException(logger,
								string.Format("Error occurs in {0} while update FDB version. FBD version info={1}",
								this.GetType().ToString(),
								_MasterServerFDBVersionXML), e);
							if (ReplicationExceptionUtil.HandleRetry(e, retry)) continue;
							throw;
						}

						break;
					}

					// The cache field still holds the timestamp read before the write, so the
					// processors receive the previous cache version date, not the master's.
					ExecuteProcessorAQN(servers, "FDB_Version", _CacheMachineFDBLastUpdate.Value, logger);
				}
			}
		}

		/// <summary>
		/// Same flow as UpdateFDBVersion, for the VersionCommon category and XML.
		/// </summary>
		protected void UpdateCommonDB_Version(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, ILog logger)
		{
			if (_MasterServerCommonDB_VersionLastUpdate.Value > _CacheMachineCommonDB_VersionLastUpdate.Value)
			{
				// Every entry of VersionCommon must be complete, and that category includes each
				// table without a more specific one; with none tracked the check passes.
				bool shouldUpdateCommonDB_Version = this.Where(s => s.UpdateCategory.Equals("VersionCommon")).All(s => s.UpdateComplete);

				if (shouldUpdateCommonDB_Version)
				{
					for (int retry = 0; retry < 5; retry++)
					{
						try
						{
							using (ReplicationUtilities replicationUtilities = new ReplicationUtilities())
							{
								replicationUtilities.UpdateCommonDB_Version(servers.CacheServer.PrmDatabase, Environment.MachineName, _MasterServerCommonDB_VersionXML);
							}
						}
						catch (Exception e)
						{
							Logging.LogException(logger,
								string.Format("Error occurs in {0} while update CommonDB version. CommonDB version info={1}",
								this.GetType().ToString(),
								_MasterServerCommonDB_VersionXML), e);
							if (ReplicationExceptionUtil.HandleRetry(e, retry)) continue;
							throw;
						}

						break;
					}

					//after updating VersionCommon
					ExecuteProcessorAQN(servers, "VersionCommon", _CacheMachineCommonDB_VersionLastUpdate.Value, logger);
				}
			}
		}

		/// <summary>
		/// Raises only the ICD9 ProductCommon row, parsing the master XML again here. LoadXml
		/// errors are not caught in this method and reach the caller.
		/// </summary>
		protected void UpdateProductCommonICD9(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, ILog logger)
		{
			XmlDocument xmlDoc = new XmlDocument();

			try
			{
				xmlDoc.LoadXml(_MasterServerProductCommonXML);

				string productCommonXPath = string.Format(_ProductCommonParameterName_XPath, "ICD9 Updates");
				XmlElement xmlElement = (XmlElement)xmlDoc.SelectSingleNode(productCommonXPath);

				// Without an ICD9 row in the master XML nothing is written, even if the timestamps
				// differ.
				if (xmlElement != null)
				{
					if (_MasterServerProductCommonICD9LastUpdate.Value > _CacheMachineProductCommonICD9LastUpdate.Value)
					{
						bool shouldUpdateProductCommon = this.Where(s => s.UpdateCategory.Equals("ICD9 Updates")).All(s => s.UpdateComplete);

						if (shouldUpdateProductCommon)
						{
							// Wraps the single row in its own <table> root so
							// UpdateCommonDB_Version receives only that row, through the same
							// routine the VersionCommon XML uses.
							string wrappedProductCommonXML = string.Format("<{0}>\r\n\t{1}\r\n</{0}>", "table", xmlElement.OuterXml);

							for (int retry = 0; retry < 5; retry++)
							{
								try
								{
									using (ReplicationUtilities replicationUtilities = new ReplicationUtilities())
									{
										replicationUtilities.UpdateCommonDB_Version(servers.CacheServer.PrmDatabase, Environment.MachineName, wrappedProductCommonXML);
									}
								}
								catch (Exception e)
								{
									Logging.LogException(logger,
										string.Format("Error occurs in {0} while update ICD9. ICD9 info={1}",
										this.GetType().ToString(),
										wrappedProductCommonXML), e);
									if (ReplicationExceptionUtil.HandleRetry(e, retry)) continue;
									throw;
								}

								break;
							}

							// As with the other categories, the processors receive the cache ICD9
							// timestamp from before the write.
							ExecuteProcessorAQN(servers, "ICD9 Updates", _CacheMachineProductCommonICD9LastUpdate.Value, logger);
						}
					}
				}
			}
			finally
			{
				xmlDoc = null;
			}
		}

		/// <summary>
		/// Same steps as UpdateProductCommonICD9, for the ICD10 Updates row and timestamps.
		/// </summary>
		protected void UpdateProductCommonICD10(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, ILog logger)
		{
			XmlDocument xmlDoc = new XmlDocument();

			try
			{
				xmlDoc.LoadXml(_MasterServerProductCommonXML);

				string productCommonXPath = string.Format(_ProductCommonParameterName_XPath, "ICD10 Updates");
				XmlElement xmlElement = (XmlElement)xmlDoc.SelectSingleNode(productCommonXPath);

				if (xmlElement != null)
				{
					if (_MasterServerProductCommonICD10LastUpdate.Value > _CacheMachineProductCommonICD10LastUpdate.Value)
					{
						bool shouldUpdateProductCommon = this.Where(s => s.UpdateCategory.Equals("ICD10 Updates")).All(s => s.UpdateComplete);

						if (shouldUpdateProductCommon)
						{
							string wrappedProductCommonXML = string.Format("<{0}>\r\n\t{1}\r\n</{0}>", "table", xmlElement.OuterXml);

							for (int retry = 0; retry < 5; retry++)
							{
								try
								{
									using (ReplicationUtilities replicationUtilities = new ReplicationUtilities())
									{
										replicationUtilities.UpdateCommonDB_Version(servers.CacheServer.PrmDatabase, Environment.MachineName, wrappedProductCommonXML);
									}
								}
								catch (Exception e)
								{
									Logging.LogException(logger,
										string.Format("Error occurs in {0} while update ICD10. ICD10 info={1}",
										this.GetType().ToString(),
										wrappedProductCommonXML), e);
									if (ReplicationExceptionUtil.HandleRetry(e, retry)) continue;
									throw;
								}

								break;
							}

							ExecuteProcessorAQN(servers, "ICD10 Updates", _CacheMachineProductCommonICD10LastUpdate.Value, logger);
						}
					}
				}
			}
			finally
			{
				xmlDoc = null;
			}
		}

		/// <summary>
		/// Same steps as UpdateProductCommonICD9, for the Procedure Code Updates row and
		/// timestamps.
		/// </summary>
		protected void UpdateProductCommonProcedureCodeUpdates(PRMServerPairContext servers, Guid cacheMachineUid, bool isUpload, ILog logger)
		{
			XmlDocument xmlDoc = new XmlDocument();

			try
			{
				xmlDoc.LoadXml(_MasterServerProductCommonXML);

				string productCommonXPath = string.Format(_ProductCommonParameterName_XPath, "Procedure Code Updates");
				XmlElement xmlElement = (XmlElement)xmlDoc.SelectSingleNode(productCommonXPath);

				if (xmlElement != null)
				{
					if (_MasterServerProductCommonProcedureCodeLastUpdate.Value > _CacheMachineProductCommonProcedureCodeLastUpdate.Value)
					{
						bool shouldUpdateProductCommon = this.Where(s => s.UpdateCategory.Equals("Procedure Code Updates")).All(s => s.UpdateComplete);

						if (shouldUpdateProductCommon)
						{
							string wrappedProductCommonXML = string.Format("<{0}>\r\n\t{1}\r\n</{0}>", "table", xmlElement.OuterXml);

							for (int retry = 0; retry < 5; retry++)
							{
								try
								{
									using (ReplicationUtilities replicationUtilities = new ReplicationUtilities())
									{
										replicationUtilities.UpdateCommonDB_Version(servers.CacheServer.PrmDatabase, Environment.MachineName, wrappedProductCommonXML);
									}
								}
								catch (Exception e)
								{
									Logging.LogException(logger,
										string.Format("Error occurs in {0} while update Procedure Code Updates. Procedure Code Updates info={1}",
										this.GetType().ToString(),
										wrappedProductCommonXML), e);
									if (ReplicationExceptionUtil.HandleRetry(e, retry)) continue;
									throw;
								}

								break;
							}

							ExecuteProcessorAQN(servers, "Procedure Code Updates", _CacheMachineProductCommonProcedureCodeLastUpdate.Value, logger);
						}
					}
				}
			}
			finally
			{
				xmlDoc = null;
			}
		}

		/// <summary>
		/// Runs the configured processors for a category's tables. It takes every tracked table in
		/// the category and keeps those whose processor config element has a non-empty ProcessorAQN
		/// attribute. It then passes their names and the value to
		/// ProcessorIReplicationProcessorObjectAQN in a single call.
		/// </summary>
		protected void ExecuteProcessorAQN(PRMServerPairContext servers, string updateCategory, object value, ILog logger)
		{
			// Selects every entry of the category, not only complete ones; callers reach this
			// point only after checking that all of them are complete.
			List<string> completedUpdateTableNames = this
				.Where(s => s.UpdateCategory.Equals(updateCategory))
				.Select(s => s.TableName)
				.ToList();

			// find all the traplist elements with given table updateCategory
			if (completedUpdateTableNames != null && completedUpdateTableNames.Count() > 0)
			{
				// The join keeps config elements whose name attribute equals a tracked table name,
				// so a table listed twice in the config yields two elements.
				List<XmlElement> traplistTableElements = ReplicationConfigUtil.ProcessorAQNElements()
					.OfType<XmlElement>()
					.Join(completedUpdateTableNames, s => s.GetAttribute("name"), t => t, (s, t) => s)
					.Where(s =>
					{
						bool hasProcessorAQN = s.HasAttribute("ProcessorAQN") && !string.IsNullOrEmpty(s.GetAttribute("ProcessorAQN"));
						return hasProcessorAQN;
					})
					.ToList();

				// When no tracked table has a processor configured, no call is made.
				if (traplistTableElements != null && traplistTableElements.Count() > 0)
				{
					// call the IReplicationProcessorObject AQN
					completedUpdateTableNames = traplistTableElements.Select(s => s.GetAttribute("name")).ToList();

					// Same five-attempt retry with logging as the version writes.
					for (int retry = 0; retry < 5; retry++)
					{
						try
						{
							using (ReplicationUtilities replicationUtilities = new ReplicationUtilities())
							{
								replicationUtilities.ProcessorIReplicationProcessorObjectAQN(servers.CacheServer.PrmDatabase, Environment.MachineName, completedUpdateTableNames, value);
							}
						}
						catch (Exception e)
						{
							Logging.LogException(logger,
								string.Format("Error occurs in {0} while ExecuteProcessorAQN. Update category={1}",
								this.GetType().ToString(),
								updateCategory), e);
							if (ReplicationExceptionUtil.HandleRetry(e, retry)) continue;
							throw;
						}

						break;
					}
				}
			}
		}

		/// <summary>
		/// Clears the entries; the version fields keep their values.
		/// </summary>
		public void Dispose()
		{
			if (this != null)
			{
				this.Clear();
			}
		}
	}
}
