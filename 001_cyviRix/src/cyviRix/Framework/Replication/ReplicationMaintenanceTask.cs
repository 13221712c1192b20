using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using System.Threading;
using System.Data.SqlClient;
using System.Xml.Linq;
using System.Xml.XPath;
using System.IO;
using System.Data;
using cyviRix.Framework.Net;
using ApplicationServer.Interfaces;
using Neo.Core.Util;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Replication;

namespace cyviRix.Framework.Replication
{
	/// <summary>
	/// _state, Cancel, _runNowEvent, Logger and GetCacheMachineUid are not declared in this class
	/// and come from the ReplicationServiceTask base class.
	/// </summary>
	public class ReplicationMaintenanceTask : ReplicationServiceTask
	{
		public ReplicationMaintenanceTask() :
			base()
		{

		}

		/// <summary>
		/// Returns a boxed long 0 on every normal exit; failures surface as exceptions, and _state
		/// is set to terminate first when the runtime context or server pair is missing.
		/// </summary>
		public override object Start(object[] parameters, cyviRix.Framework.Interfaces.IContext[] contexts)
		{
			ServerRuntimeContext srtc = ServerRuntimeContext.CurrentRuntimeContext;

			// srtc is needed later for the assembly and database versions sent with every version
			// check, so the task is marked terminate before throwing.
			if (srtc == null)
			{
				_state = ReplicationServiceTaskState.terminate;
				throw new Exception("Failed to get server runtime context in Replication maintenance task");
			}

			PRMServerPairContext servers = null;

			// Only the first PRMServerPairContext in contexts is used; any others are ignored.
			foreach (IContext context in contexts)
			{
				if (context is PRMServerPairContext)
				{
					servers = context as PRMServerPairContext;
					break;
				}
			}

			if (servers == null)
			{
				_state = ReplicationServiceTaskState.terminate;
				throw new Exception("Replication maintenance task was started without a PRMServerPairContext");
			}

			// A Guid in parameters[0] selects the cache machine; when it is absent, not a Guid, or
			// Guid.Empty, the id comes from GetCacheMachineUid for the server pair.
			Guid cacheMachineUid = Guid.Empty;
			if (parameters != null && parameters.Count() > 0 && parameters[0] is Guid)
			{
				cacheMachineUid = (Guid)parameters[0];
			}
			if (cacheMachineUid.Equals (Guid.Empty))
			{
				cacheMachineUid = GetCacheMachineUid(servers);
			}

			if (parameters != null && parameters.Count() > 0)
			{
				// A "StartDownload" string anywhere in parameters (exact, case-sensitive match)
				// requests a single immediate download instead of the daily loop. For example, {
				// someGuid, "StartDownload" } uses someGuid and downloads once.
				if (parameters.Any(s =>
				{
					bool exist = false;
					if (s is string && ((string)s).Equals("StartDownload"))
					{
						exist = true;
					}
					return exist;
				}))
				{
					StartDownload(servers, cacheMachineUid, srtc);
					return (long)0;
				}

			}

			// Otherwise this call blocks in the scheduling loop until the task is cancelled or
			// terminated.
			Run(servers, cacheMachineUid, srtc);

			return (long)0;
		}

		/// <summary>
		/// Each pass performs one resume attempt, one wait and one download, so in steady state a
		/// download happens about once per day.
		/// </summary>
		protected void Run(PRMServerPairContext servers, Guid cacheMachineUid, ServerRuntimeContext srtc)
		{
			// Cancel is checked only at the top of each pass; during the daily wait, only
			// terminate or _runNowEvent ends the wait early.
			while (!Cancel)
			{
				try
				{
					// A stale processStart is set back to run at the top of each pass, because
					// ProcessImport and StartDownload skip their work while processStart is set.
					if (_state == ReplicationServiceTaskState.processStart)
					{
						_state = ReplicationServiceTaskState.run;
					}

					if (_state == ReplicationServiceTaskState.terminate)
					{
						break;
					}

					// handle login and register
					Register.HandleLoginAndRegister(servers);

					// disable download, skip task

					if (!(ReplicationServiceTask.IsDownloadEnabled(servers, cacheMachineUid)))
					{
						// Disabling download ends the loop for good rather than waiting for the
						// next day.
						_state = ReplicationServiceTaskState.terminate;
						Logging.LogMessage(Logger(servers), "Download is disabled.");
						break;
					}

					//get PRM DB modulename and version

					if (servers.ReplicationVersionCheck)
					{
						// The version check is optional per server pair; it sends this machine's
						// assembly versions and the cache database version to the master.
						// removeCache tells DisposeConnection whether the channel should be
						// dropped after an attempt.
						bool removeCache = false;
						// At most five attempts; HandleRetry decides from the exception and
						// attempt number whether another attempt is allowed, and otherwise the
						// exception is rethrown to the outer catch.
						for (int retry = 0; retry < 5; retry++)
						{
							WCFClientChannel<IReplicationUtilities> client = null;
							try
							{
								// A channel for the master's URI is obtained from
								// WCFConnectionCache on every attempt.
								client = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI);
								string UpgradeXML = "";
								WCFConnectionCache.Invoke<IReplicationUtilities>(service =>
								{
									service.DoVersionCheck(servers.MasterServer.PrmDatabase,
														   Environment.MachineName, true,
														   srtc.GetAssemblyVersion("cyviRix.Prm.BusinessObject.dll"),
														   srtc.GetAssemblyVersion("Framework.dll"),
														   srtc.GetPRMDBVersion(servers.CacheServer.PrmDatabase),
														   ref UpgradeXML);
								}, client, null);
								break;
							}
							catch (Exception exc)
							{
								removeCache = ReplicationExceptionUtil.IsDisposeAndCloseConection(exc);
								// Any failed attempt sets terminate, which the check after this
								// retry loop acts on.
								_state = ReplicationServiceTaskState.terminate;
								if (!(ReplicationExceptionUtil.HandleRetry(exc, retry)))
								{
									throw;
								}
								continue;
							}
							finally
							{
								// Runs after success, failure and continue alike, so each attempt
								// releases its channel; ref lets DisposeConnection update
								// removeCache before the next attempt.
								client = ReplicationUtilities.DisposeConnection(client, ref removeCache);
							}
						}	// for (int retry = 0; retry < 5; retry++)
					}

					if (_state == ReplicationServiceTaskState.terminate)
					{
						break;
					}


					// Resumes a download that an earlier run left unfinished, before waiting for
					// the next scheduled one.
					ProcessImport(servers, cacheMachineUid, srtc);


					if (_state == ReplicationServiceTaskState.processStart)
					{
						_state = ReplicationServiceTaskState.run;
					}

					// ProcessImport sets terminate when download has been disabled in the
					// meantime.
					if (_state == ReplicationServiceTaskState.terminate)
					{
						break;
					}


					// This is the per-machine start time of day from the master; null means
					// midnight.
					DateTime? startTime = LoadMaintenanceTaskStartTime(servers, cacheMachineUid, srtc);

					// calculate sleep time
					//To appointed time on next day
					DateTime now = DateTime.Now;
					// Builds tomorrow's date at the start time. Example: now 14:30:00 with start
					// 02:00:00 gives tomorrow 02:00:00, so ts is 11 h 30 min and totalSec is
					// 41400. The string is formatted and parsed with the current culture.
					DateTime nextDateTime = DateTime.Parse(now.AddDays(1.0).ToShortDateString()
															+ " "
															+ (startTime.HasValue ? startTime.Value.ToLongTimeString() : "00:00:00.000"));
					TimeSpan ts = nextDateTime - now;
					// The cast truncates fractions of a second.
					int totalSec = (int)ts.TotalSeconds;

					// Waits in one-second slices, so a signalled _runNowEvent starts the download
					// early and a terminate set elsewhere is noticed within about a second.
					// Without a signal the wait lasts at least totalSec seconds.
					for (int i = 0; i < totalSec; i++)
					{
						if (_runNowEvent.WaitOne(1000, false))
						{
							break;
						}

						if (ReplicationServiceTaskState.terminate == _state)
						{
							// Clears the signal before leaving so that a later wait is not cut
							// short by it.
							_runNowEvent.Reset();
							return;
						}
					}

					// Clears the signal that ended the wait, if any, so the next day's wait runs
					// in full.
					_runNowEvent.Reset();

					// begin download
					StartDownload(servers, cacheMachineUid, srtc);
				}
				catch (Exception exc)
				{
					// Log and keep trying
					Logging.LogError(Logger(servers), "Exception in triggering replication", exc);

					// Configuration errors, thread abort, AppDomain unload and shutdown (including
					// the one raised by faultedHandler) stop the loop without rethrowing, and Run
					// then returns normally.
					if (PRMReplicationUtil.IsExceptionOfType(exc, typeof(ReplicationConfigurationException)) ||
						PRMReplicationUtil.IsExceptionOfType(exc, typeof(ThreadAbortException)) ||
						PRMReplicationUtil.IsExceptionOfType(exc, typeof(AppDomainUnloadedException)) ||
						PRMReplicationUtil.IsExceptionOfType(exc, typeof(ReplicationShutdownException)))
					{
						_state = ReplicationServiceTaskState.terminate;
						break; // bail
					}
					// Non-retryable fatal errors end the task with the exception. Every other
					// error falls through, and the while loop starts a new pass immediately,
					// without any delay.
					if (RetryableSqlExceptionMapper.IsRetryableException(exc) == false && ReplicationExceptionUtil.IsFatalException(exc))
					{
						_state = ReplicationServiceTaskState.terminate;
						throw;
					}
				}
			}
		}


        /// <summary>
        /// Performs one full download. Returns without doing anything when the task is terminating,
        /// when another operation holds processStart, or when the cache's initial replication is
        /// not complete.
        /// </summary>
        protected void StartDownload(PRMServerPairContext servers, Guid cacheMachineUid, ServerRuntimeContext srtc)
        {
            try
            {
                if (_state == ReplicationServiceTaskState.terminate ||
                    _state == ReplicationServiceTaskState.processStart ||
                    !IsInitalReplicationCompleted(servers, cacheMachineUid))
                {
                    return;
                }

                // Marks the operation as in progress so a concurrent ProcessImport or
                // StartDownload skips; it is reset to run at the end unless something set
                // terminate.
                _state = ReplicationServiceTaskState.processStart;

                // handle login and register
                Register.HandleLoginAndRegister(servers);

                // disable download, skip task
                if (!(ReplicationServiceTask.IsDownloadEnabled(servers, cacheMachineUid)))
                {
                    _state = ReplicationServiceTaskState.terminate;
                    Logging.LogMessage(Logger(servers), "Download is disabled.");
                    return;
                }

                XElement maxCompressedFileSizeElement = null;
                XElement downloadProcessorElement = null;
                XElement downloadTableConfigElement = null;

                // load download setting
                LoadMaintenanceTaskSetting(servers, cacheMachineUid, srtc,
                    out maxCompressedFileSizeElement, out downloadProcessorElement, out downloadTableConfigElement);

                //export data
                if (downloadTableConfigElement != null && downloadTableConfigElement.Elements().Count() > 0)
                {
                    // compressedFileName receives the chunk list XML from ExportData, and
                    // compressData receives the data of the chunk delivered with the export.
                    string compressedFileName = string.Empty;
                    string compressData = string.Empty;

                    // Stores an empty file list for this machine in the cache database before the
                    // new export starts.
                    SaveDownloadFileInfo(servers, cacheMachineUid, null);

                    // ExportData returns empty strings when any setting element is null or when no
                    // attempt succeeded, and the block below is then skipped.
                    ExportData(servers, cacheMachineUid, srtc, maxCompressedFileSizeElement, downloadProcessorElement,
                                downloadTableConfigElement, out compressedFileName, out compressData);

                    if (!(string.IsNullOrEmpty(compressedFileName)) && compressedFileName.StartsWith("<file")
                        && !(string.IsNullOrEmpty(compressData)))
                    {
                        //save zip file

                        XElement compressedFileNameElement = XElement.Parse(compressedFileName);
                        // The chunk delivered with the export is the file element whose Processed
                        // attribute is "True" (bool.TrueString); the other file elements still
                        // have to be fetched by LoadFile.
                        string element = string.Format("file[@Processed=\"{0}\"]", bool.TrueString);
                        XElement xfileNameElement = compressedFileNameElement.XPathSelectElement(element);

                        if (xfileNameElement != null)
                        {
                            string dataFileName = xfileNameElement.GetAttributeValue("name", string.Empty);
                            // Stores that chunk, then persists the list so that an interrupted
                            // download can be resumed from it by ProcessImport.
                            SaveData(servers, cacheMachineUid, dataFileName, compressData);
                            SaveDownloadFileInfo(servers, cacheMachineUid, compressedFileNameElement);

                            // LoadFile fetches the remaining chunks, has the master delete its
                            // copies and extracts the files locally; ImportData then loads them
                            // into the cache database.
                            LoadFile(servers, cacheMachineUid, downloadProcessorElement, compressedFileNameElement);
                            
                            //import data
                            ImportData(servers, cacheMachineUid, downloadProcessorElement, downloadTableConfigElement);                   
                        }
                    }
                }
                // Also reached when the table config is empty or no chunk came back; removing the
                // saved download record leaves ProcessImport nothing to resume.
                DeleteDownloadFileInfo(servers, cacheMachineUid);
            }
            catch (Exception exc)
            {
                // Log and keep trying
                Logging.LogError(Logger(servers), "Exception in ProcessImport", exc);

                // Only shutdown-type errors propagate, after setting terminate. All others are
                // logged and swallowed, which skips DeleteDownloadFileInfo and leaves the recorded
                // file list in place for ProcessImport.
                if (PRMReplicationUtil.IsExceptionOfType(exc, typeof(ReplicationConfigurationException)) ||
                    PRMReplicationUtil.IsExceptionOfType(exc, typeof(ThreadAbortException)) ||
                    PRMReplicationUtil.IsExceptionOfType(exc, typeof(AppDomainUnloadedException)) ||
                    PRMReplicationUtil.IsExceptionOfType(exc, typeof(ReplicationShutdownException)))
                {
                    _state = ReplicationServiceTaskState.terminate;
                    throw; // bail
                }
            }

            // Releases the in-progress marker; a terminate set during the download is kept.
            if (_state == ReplicationServiceTaskState.processStart)
            {
                _state = ReplicationServiceTaskState.run;
            }
        }

        /// <summary>
        /// Runs the same version check as Run, then asks the master for the start time on the same
        /// channel. If all five attempts fail and HandleRetry allows each retry, startTime stays
        /// null and the caller falls back to midnight.
        /// </summary>
        protected DateTime? LoadMaintenanceTaskStartTime(PRMServerPairContext servers, Guid cacheMachineUid, ServerRuntimeContext srtc)
        {
            DateTime? startTime = null;
            bool removeCache = false;
            for (int retry = 0; retry < 5; retry++)
            {
                WCFClientChannel<IReplicationUtilities> client = null;
                try
                {
                    client = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI);
                    string UpgradeXML = "";
                    WCFConnectionCache.Invoke<IReplicationUtilities>(service =>
                    {
                        service.DoVersionCheck(servers.MasterServer.PrmDatabase,
                                                Environment.MachineName, true,
                                                srtc.GetAssemblyVersion("cyviRix.Prm.BusinessObject.dll"),
                                                srtc.GetAssemblyVersion("Framework.dll"),
                                                srtc.GetPRMDBVersion(servers.CacheServer.PrmDatabase),
                                                ref UpgradeXML);
                    }, client, null);
                    WCFConnectionCache.Invoke<IReplicationUtilities>(service =>
                    {
                        service.LoadMaintenanceTaskStartTime(servers.MasterServer.PrmDatabase,
                                                   Environment.MachineName, cacheMachineUid,
                                                    out startTime);

                    }, client, null);

                    break;
                }      // try{} catch (Exception exc)
                catch (Exception exc)
                {
                    removeCache = ReplicationExceptionUtil.IsDisposeAndCloseConection(exc);
                    if (!(ReplicationExceptionUtil.HandleRetry(exc, retry)))
                    {
                        throw;
                    }
                    continue;
                }
                finally
                {
                    client = ReplicationUtilities.DisposeConnection(client, ref removeCache);
                }
            }

            return startTime;
        }

        /// <summary>
        /// Fetches three XML settings from the master: maximum chunk sizes per attempt, download
        /// processor options and the table list. Each out element stays null unless its string is
        /// non-empty and begins with the expected root (&lt;tables, &lt;Processors or &lt;tables).
        /// </summary>
        protected void LoadMaintenanceTaskSetting(PRMServerPairContext servers, Guid cacheMachineUid, ServerRuntimeContext srtc,
                                            out XElement maxCompressedFileSizeElement, 
                                            out XElement downloadProcessorElement, out XElement downloadTableConfigElement)
        {

            maxCompressedFileSizeElement = null;
            downloadProcessorElement = null;
            downloadTableConfigElement = null;

            string MaxCompressedFileSize = string.Empty;
            string DownloadProcessor = string.Empty;
            string DownloadTableConfig = string.Empty;

            bool removeCache = false;
            for (int retry = 0; retry < 5; retry++)
            {
                WCFClientChannel<IReplicationUtilities> client = null;
                try
                {
                    client = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI);
                    string UpgradeXML = "";
                    WCFConnectionCache.Invoke<IReplicationUtilities>(service =>
                    {
                        service.DoVersionCheck(servers.MasterServer.PrmDatabase,
                                                Environment.MachineName, true,
                                                srtc.GetAssemblyVersion("cyviRix.Prm.BusinessObject.dll"),
                                                srtc.GetAssemblyVersion("Framework.dll"),
                                                srtc.GetPRMDBVersion(servers.CacheServer.PrmDatabase),
                                                ref UpgradeXML);
                    }, client, null);
                    WCFConnectionCache.Invoke<IReplicationUtilities>(service =>
                    {
                        service.LoadMaintenanceTaskSetting(servers.MasterServer.PrmDatabase,
                                                   Environment.MachineName, cacheMachineUid,
                                                    out MaxCompressedFileSize, out DownloadProcessor, out DownloadTableConfig);

                    }, client, null);

                    break;
                }      // try{} catch (Exception exc)
                catch (Exception exc)
                {
                    removeCache = ReplicationExceptionUtil.IsDisposeAndCloseConection(exc);
                    if (!(ReplicationExceptionUtil.HandleRetry(exc, retry)))
                    {
                        throw;
                    }
                    continue;
                }
                finally
                {
                    client = ReplicationUtilities.DisposeConnection(client, ref removeCache);
                }
            }

            if (!(string.IsNullOrEmpty(MaxCompressedFileSize)) && MaxCompressedFileSize.StartsWith("<tables"))
            {
                maxCompressedFileSizeElement = XElement.Parse(MaxCompressedFileSize);
            }

            if (!(string.IsNullOrEmpty(DownloadProcessor)) && DownloadProcessor.StartsWith("<Processors"))
            {
                downloadProcessorElement = XElement.Parse(DownloadProcessor);
            }

            if (!(string.IsNullOrEmpty(DownloadTableConfig)) && DownloadTableConfig.StartsWith("<tables"))
            {
                // The master's table list is narrowed by the cache database before use; see
                // LoadDownloadSetting.
                downloadTableConfigElement = LoadDownloadSetting(servers, cacheMachineUid, XElement.Parse(DownloadTableConfig));
            }
        }

        /// <summary>
        /// Passes the master's table config to the cache database's LoadDownloadSetting and returns
        /// the tables it reports to process. Returns null when the reply is empty or does not start
        /// with &lt;tables; downloadTableConfigElement must not be null.
        /// </summary>
        protected XElement LoadDownloadSetting(PRMServerPairContext servers, Guid cacheMachineUid, XElement downloadTableConfigElement)
        {
            XElement retTableConfigElement = null;
            string tablesToProcess = string.Empty;

            using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
            {
                replicationUtil.LoadDownloadSetting(servers.CacheServer.PrmDatabase,
                                        Environment.MachineName, cacheMachineUid, downloadTableConfigElement.ToString(), out tablesToProcess);
            }

            if (!(string.IsNullOrEmpty(tablesToProcess)) && tablesToProcess.StartsWith("<tables"))
            {
                retTableConfigElement = XElement.Parse(tablesToProcess);
            }
        

            return retTableConfigElement;
        }

        /// <summary>
        /// Gives the chunk size for an attempt: the value attribute of the MaxSize child whose
        /// Sequence equals sequence, or 512000 when there is none. Example: with &lt;MaxSize
        /// Sequence="1" value="256000"/&gt;, sequence 1 gives 256000 and sequence 3 gives 512000.
        /// </summary>
        protected int GetCompressedFileSize(int sequence, XElement maxCompressedFileSizeElement)
        {
            int retSize = 512000;

            string element = string.Format("MaxSize[@Sequence=\"{0}\"]", sequence);
            XElement maxSizeElement = maxCompressedFileSizeElement.XPathSelectElement(element);

            if (maxSizeElement != null)
            {
                retSize = maxSizeElement.GetAttributeValue("value", 512000);
            }
            return retSize;
        }

        /// <summary>
        /// Asks the master to export the configured tables, compressed in chunks of zipFileSize,
        /// and returns the chunk list XML and one chunk's data. Both are empty when a setting is
        /// missing or no attempt succeeded.
        /// </summary>
        protected void ExportData(PRMServerPairContext servers, Guid cacheMachineUid, ServerRuntimeContext srtc,
                    XElement maxCompressedFileSizeElement, XElement downloadProcessorElement, XElement downloadTableConfigElement,
                    out string compressedFileName, out string compressData)
        {
            compressedFileName = string.Empty;
            compressData = string.Empty;

            if (maxCompressedFileSizeElement == null || downloadProcessorElement == null || downloadTableConfigElement == null)
            {
                return;
            }

            // faultedHandler is passed for both handlers of this context, so a channel fault or
            // close during the export is logged and turned into ReplicationShutdownException.
            using (new WCFChannelOperationContext(faultedHandler, faultedHandler))
            {
                bool zipAlwaysErrorFailedInChunk = false;

                int zipFileSize = 512000;
                string fileToDownload = string.Empty;
                string data = string.Empty;

                bool removeCache = false;
                for (int retry = 0; retry < 5; retry++)
                {
                    WCFClientChannel<IReplicationUtilities> client = null;
                    try
                    {
                        // The first attempt uses the size for sequence 0. Later attempts switch to
                        // the size for their own attempt number only while
                        // IsCommunicationFaultedException has set zipAlwaysErrorFailedInChunk; for
                        // example, attempt 2 then uses MaxSize Sequence="2".
                        if (retry == 0 || zipAlwaysErrorFailedInChunk)
                        {
                            zipFileSize = GetCompressedFileSize(retry, maxCompressedFileSizeElement);
                        }

                        client = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI);
                        string UpgradeXML = "";
                        WCFConnectionCache.Invoke<IReplicationUtilities>(service =>
                        {
                            service.DoVersionCheck(servers.MasterServer.PrmDatabase,
                                                    Environment.MachineName, true,
                                                    srtc.GetAssemblyVersion("cyviRix.Prm.BusinessObject.dll"),
                                                    srtc.GetAssemblyVersion("Framework.dll"),
                                                    srtc.GetPRMDBVersion(servers.CacheServer.PrmDatabase),
                                                    ref UpgradeXML);
                        }, client, null);
                        WCFConnectionCache.Invoke<IReplicationUtilities>(service =>
                        {
                            service.ExportData(servers.MasterServer.PrmDatabase,
									Environment.MachineName,
									cacheMachineUid,
                                    downloadTableConfigElement.ToString(),
									zipFileSize,
                                    downloadProcessorElement.ToString(),
									out fileToDownload, out data);

                        }, client, null);

                        break;
                    }      // try{} catch (Exception exc)
                    catch (Exception exc)
                    {
                        removeCache = ReplicationExceptionUtil.IsDisposeAndCloseConection(exc);

                        //handle communication faulted exception. 
                        if (ReplicationExceptionUtil.IsCommunicationFaultedException(exc, retry, ref zipAlwaysErrorFailedInChunk))
                        {
                            throw;
                        }
                        continue;
                    }
                    finally
                    {
                        client = ReplicationUtilities.DisposeConnection(client, ref removeCache);
                    }
                }

                // After five swallowed failures, fileToDownload and data are still empty.
                compressedFileName = fileToDownload;
                compressData = data;
            }
        }

        /// <summary>
        /// Writes a chunk into the cache database under its file name, and skips a null or empty
        /// compressData without error. Up to five attempts are made, with HandleRetry deciding
        /// whether to rethrow.
        /// </summary>
        protected void SaveData(PRMServerPairContext servers, Guid cacheMachineUid, string compressedFileName, string compressData)
        {
            if (!(string.IsNullOrEmpty(compressData)))
            {
                for (int retry = 0; retry < 5; retry++)
                {

                    try
                    {
                        using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
                        {
                            replicationUtil.SaveFile(servers.CacheServer.PrmDatabase, Environment.MachineName, cacheMachineUid, compressedFileName, compressData);
                        }
                    }
                    catch (Exception exc)
                    {
                        if (!(ReplicationExceptionUtil.HandleRetry(exc, retry)))
                        {
                            throw;
                        }
                        continue;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Imports the extracted data into the cache database using the processor and table
        /// settings, with up to five attempts.
        /// </summary>
        protected void ImportData(PRMServerPairContext servers, Guid cacheMachineUid,
                                XElement downloadProcessorElement, XElement downloadTableConfigElement)
        {
            for (int retry = 0; retry < 5; retry++)
            {
                try
                {
                    using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
                    {
                        replicationUtil.ImportData(servers.CacheServer.PrmDatabase, Environment.MachineName, cacheMachineUid,
                                            downloadProcessorElement.ToString(),
                                            downloadTableConfigElement.ToString()); 
                    }
                }
                catch (Exception exc)
                {
                    if (!(ReplicationExceptionUtil.HandleRetry(exc, retry)))
                    {
                        throw;
                    }
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Completes a chunked download. Fetches every file element not yet marked Processed (a
        /// missing attribute counts as false), stores and marks it, and persists the list after
        /// each chunk. Then has the master delete its copies once all are processed, and finally
        /// extracts the files locally.
        /// </summary>
        protected void LoadFile(PRMServerPairContext servers, Guid cacheMachineUid,
                                XElement downloadProcessorElement, XElement compressedFileNameElement)
        {
            List<XElement> downloadFileNameList = compressedFileNameElement.Elements().Where
                                                                              (s => !(s.GetAttributeValue("Processed", false))).ToList();

            if (downloadFileNameList != null && downloadFileNameList.Count() > 0)
            {
                bool removeCache = false;
                foreach (XElement fileNameElement in downloadFileNameList)
                {
                    string fileName = fileNameElement.GetAttributeValue("name", string.Empty);
                    string data;
                    // Elements without a name attribute are skipped and stay unprocessed, which
                    // also keeps the master-side delete below from running.
                    if (!(string.IsNullOrEmpty(fileName)))
                    {
                        data = string.Empty;
                        for (int retry = 0; retry < 5; retry++)
                        {
                            WCFClientChannel<IReplicationUtilities> client = null;
                            try
                            {
                                client = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI);
                                WCFConnectionCache.Invoke<IReplicationUtilities>(service =>
                                {
                                    service.LoadFile(servers.MasterServer.PrmDatabase,
                                                        Environment.MachineName, cacheMachineUid,
                                                        fileName, out data);
                                }, client, null);
                                break;
                            }      // try{} catch (Exception exc)
                            catch (Exception exc)
                            {
                                removeCache = ReplicationExceptionUtil.IsDisposeAndCloseConection(exc);
                                if (!(ReplicationExceptionUtil.HandleRetry(exc, retry)))
                                {
                                    throw;
                                }
                                continue;
                            }
                            finally
                            {
                                client = ReplicationUtilities.DisposeConnection(client, ref removeCache);
                            }
                        }

                        // Stores the chunk, then marks and persists it so that a resumed run
                        // fetches only what is still missing.
                        SaveData(servers, cacheMachineUid, fileName, data);

                        fileNameElement.SetAttributeValue("Processed", true, true);
                        SaveDownloadFileInfo(servers, cacheMachineUid, compressedFileNameElement);
                    }
                }
            }

            // All is true for an empty sequence as well, so a list without file elements still
            // triggers the delete; the delete call sends the whole file list XML.
            if (compressedFileNameElement.Elements().All(s => s.GetAttributeValue("Processed", false)))
            {
                string tableToProcess = compressedFileNameElement.ToString();
                bool removeCache = false;

                for (int retry = 0; retry < 5; retry++)
                {
                    WCFClientChannel<IReplicationUtilities> client = null;
                    try
                    {
                        string data = string.Empty;
                        client = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI);
                        WCFConnectionCache.Invoke<IReplicationUtilities>(service =>
                        {
                            service.DeleteFile(servers.MasterServer.PrmDatabase,
                                                Environment.MachineName, cacheMachineUid,
                                                tableToProcess);
                        }, client, null);
                        break;
                    }      // try{} catch (Exception exc)
                    catch (Exception exc)
                    {
                        removeCache = ReplicationExceptionUtil.IsDisposeAndCloseConection(exc);
                        if (!(ReplicationExceptionUtil.HandleRetry(exc, retry)))
                        {
                            throw;
                        }
                        continue;
                    }
                    finally
                    {
                        client = ReplicationUtilities.DisposeConnection(client, ref removeCache);
                    }
                }
            }

            // Extraction runs whether or not every chunk has been fetched.
            for (int retry = 0; retry < 5; retry++)
            {
                try
                {
                    using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
                    {
                        replicationUtil.ExtractFile(servers.CacheServer.PrmDatabase,
                                                    Environment.MachineName, cacheMachineUid,
                                                    downloadProcessorElement.ToString(), 
                                                    compressedFileNameElement.ToString());
                    }
                }
                catch (Exception exc)
                {
                    if (!(ReplicationExceptionUtil.HandleRetry(exc, retry)))
                    {
                        throw;
                    }
                    continue;
                }
                break;
            }

        }

        /// <summary>
        /// Removes the saved download record for this cache machine from the cache database.
        /// </summary>
        protected void DeleteDownloadFileInfo(PRMServerPairContext servers, Guid cacheMachineUid)
        {
            for (int retry = 0; retry < 5; retry++)
            {

                try
                {
                    using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
                    {
                        replicationUtil.DeleteDownloadFileInfo(servers.CacheServer.PrmDatabase,
                                                                Environment.MachineName, cacheMachineUid);
                    }
                }
                catch (Exception exc)
                {
                    if (!(ReplicationExceptionUtil.HandleRetry(exc, retry)))
                    {
                        throw;
                    }
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Reads the saved download start time and chunk list for this machine from the cache
        /// database. The list is parsed only when it begins with &lt;files; otherwise it stays
        /// null.
        /// </summary>
        protected void LoadDownloadFileInfo(PRMServerPairContext servers, Guid cacheMachineUid,
                out DateTime? downloadStartDateTime, out XElement compressedFileNameElement)
        {

            downloadStartDateTime = null;
            compressedFileNameElement = null;

            string compressedFileName = string.Empty;

            for (int retry = 0; retry < 5; retry++)
            {

                try
                {
                    using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
                    {
                        replicationUtil.LoadDownloadFileInfo(servers.CacheServer.PrmDatabase,
                                                        Environment.MachineName, cacheMachineUid,
                                                        out downloadStartDateTime, out compressedFileName);
                    }
                }
                catch (Exception exc)
                {
                    if (!(ReplicationExceptionUtil.HandleRetry(exc, retry)))
                    {
                        throw;
                    }
                    continue;
                }
                break;
            }

            if (!(string.IsNullOrEmpty(compressedFileName)) && compressedFileName.StartsWith("<files"))
            {
                compressedFileNameElement = XElement.Parse(compressedFileName);
            }
        }

        /// <summary>
        /// Persists the chunk list XML, or an empty string for null, to the cache database. Called
        /// before an export to reset the list and after every chunk to record progress.
        /// </summary>
        protected void SaveDownloadFileInfo(PRMServerPairContext servers, Guid cacheMachineUid,
                                                XElement compressedFileNameElement)
        {

            string compressedFileName = string.Empty;

            if (compressedFileNameElement != null)
            {
                compressedFileName = compressedFileNameElement.ToString();
            }

            for (int retry = 0; retry < 5; retry++)
            {
                try
                {
                    using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
                    {
                        replicationUtil.UpdateDownloadFileInfo(servers.CacheServer.PrmDatabase, Environment.MachineName,
                                                                    cacheMachineUid, compressedFileName);
                    }
                }
                catch (Exception exc)
                {
                    if (!(ReplicationExceptionUtil.HandleRetry(exc, retry)))
                    {
                        throw;
                    }
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Resumes an interrupted download within a time window after its start: re-fetches missing
        /// chunks, imports exported .fmt and .dat files, then deletes those files and the download
        /// record. Uses the same guards and processStart marker as StartDownload.
        /// </summary>
        protected void ProcessImport(PRMServerPairContext servers, Guid cacheMachineUid, ServerRuntimeContext srtc)
        {
            try
            {
                if (_state == ReplicationServiceTaskState.terminate ||
                    _state == ReplicationServiceTaskState.processStart ||
                    !IsInitalReplicationCompleted(servers, cacheMachineUid))
                {
                    return;
                }

                _state = ReplicationServiceTaskState.processStart;

                // handle login and register
                Register.HandleLoginAndRegister(servers);

                // disable download, skip task
                if (!(ReplicationServiceTask.IsDownloadEnabled(servers, cacheMachineUid)))
                {
                    _state = ReplicationServiceTaskState.terminate;
                    Logging.LogMessage(Logger(servers), "Download is disabled.");
                    return;
                }

                XElement maxCompressedFileSizeElement = null;
                XElement downloadProcessorElement = null;
                XElement downloadTableConfigElement = null;

                // load download setting
                LoadMaintenanceTaskSetting(servers, cacheMachineUid, srtc,
                    out maxCompressedFileSizeElement, out downloadProcessorElement, out downloadTableConfigElement);

                if (downloadTableConfigElement != null && downloadTableConfigElement.Elements().Count() > 0)
                {
                    DateTime startRetryDateTime;
                    DateTime endRetryDateTime;
                    DateTime raiseDateTime = DateTime.UtcNow;
                    DateTime invalidDate = DateTime.Parse("1980/01/01");

                    // Window length in hours from the processor settings, default 2.
                    int retryDownloadFailureInterval = downloadProcessorElement.GetAttributeValue(
                                                                "RetryDownloadFailureInterval", 2);

                    DateTime? downloadStartDateTime = null;
                    XElement compressedFileNameElement = null;

                    LoadDownloadFileInfo(servers, cacheMachineUid, out downloadStartDateTime, out compressedFileNameElement);

                    if (downloadStartDateTime.HasValue)
                    {
                        string exportDirectory = ReplicationConfigUtil.GetExportDirectoryName(Environment.MachineName);

                        
                        // The window starts halfway through the interval and is compared against
                        // UtcNow. Example: a download started at 10:00 with interval 2 gives a
                        // window of 11:00 to 12:00; interval 3 gives 11:30 to 13:00, since
                        // dividing by 2.0 keeps the half hour.
                        startRetryDateTime = downloadStartDateTime.Value.AddHours(retryDownloadFailureInterval / 2.0);
                        endRetryDateTime = downloadStartDateTime.Value.AddHours(retryDownloadFailureInterval);

                        //If the connection within retryDownloadFailureInterval, start retry this file download.
                        if ((raiseDateTime >= startRetryDateTime) && (raiseDateTime < endRetryDateTime))
                        {
                            // A chunk counts only if it is still unprocessed and was created
                            // inside the window; a missing CreationTimeUtc reads as 1980-01-01 and
                            // is outside the window for any later start.
                            if (compressedFileNameElement != null && compressedFileNameElement.Elements().Any
                                       (s => !(s.GetAttributeValue("Processed", false))
                                       && (s.GetAttributeValue("CreationTimeUtc", invalidDate) >= startRetryDateTime)
                                       && (s.GetAttributeValue("CreationTimeUtc", invalidDate) < endRetryDateTime)))
                            {
                                LoadFile(servers, cacheMachineUid, downloadProcessorElement, compressedFileNameElement);
                            }

                            // The machine's export directory is searched for .fmt and .dat files
                            // created within the window.
                            DirectoryInfo di = new DirectoryInfo(exportDirectory);

                            if (di.GetFiles("*.*").ToList().Any(s => (Path.GetExtension(s.FullName).Equals(".fmt")
                                ||Path.GetExtension(s.FullName).Equals(".dat")) 
                                && s.CreationTimeUtc >= startRetryDateTime
                                && s.CreationTimeUtc < endRetryDateTime ))
                            {
                                // Import runs only when such files exist; the extension comparison
                                // is case-sensitive.
                                ImportData(servers, cacheMachineUid,
                                            downloadProcessorElement, downloadTableConfigElement);
                            }
                            
                            // The same set of files is listed again and deleted once ImportData
                            // has returned, whether or not the import ran.
                            List<string> deleteFiles = di.GetFiles("*.*").ToList().Where(s => (Path.GetExtension(s.FullName).Equals(".fmt")
									|| Path.GetExtension(s.FullName).Equals(".dat"))
									&& s.CreationTimeUtc >= startRetryDateTime
									&& s.CreationTimeUtc < endRetryDateTime).Select(s => s.FullName).ToList();
							ReplicationConfigUtil.DeleteFile(deleteFiles, Logger(servers));

                            // With the record removed, a later pass finds no start time and does
                            // nothing. When now lies outside the window, this branch is skipped
                            // and the record is left for StartDownload to reset.
                            DeleteDownloadFileInfo(servers, cacheMachineUid);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Log and keep trying
                Logging.LogError(Logger(servers), "Exception in ProcessImport", exc);

                // As in StartDownload, only shutdown-type errors propagate; others are logged and
                // swallowed.
                if (PRMReplicationUtil.IsExceptionOfType(exc, typeof(ReplicationConfigurationException)) ||
                    PRMReplicationUtil.IsExceptionOfType(exc, typeof(ThreadAbortException)) ||
                    PRMReplicationUtil.IsExceptionOfType(exc, typeof(AppDomainUnloadedException)) ||
                    PRMReplicationUtil.IsExceptionOfType(exc, typeof(ReplicationShutdownException)))
                {
                    _state = ReplicationServiceTaskState.terminate;
                    throw; // bail
                }
            }

            if (_state == ReplicationServiceTaskState.processStart)
            {
                _state = ReplicationServiceTaskState.run;
            }
        }

        /// <summary>
        /// Asks the cache database whether global replication for this machine has completed.
        /// Returns false when all five attempts failed and HandleRetry allowed each retry.
        /// </summary>
        protected bool IsInitalReplicationCompleted(PRMServerPairContext servers, Guid cacheMachineUid)
        {
            bool isComplete = false;

            for (int retry = 0; retry < 5; retry++)
            {
                try
                {
                    using (ReplicationUtilities replicationUtil = new ReplicationUtilities())
                    {
                        isComplete = replicationUtil.IsGlobalReplicationComplete(
                            servers.CacheServer.PrmDatabase, Environment.MachineName, cacheMachineUid);
                    }
                }
                catch (Exception exc)
                {
                    if (!(ReplicationExceptionUtil.HandleRetry(exc, retry)))
                    {
                        throw;
                    }
                    continue;
                }
                break;
            }
            return isComplete;
        }

        /// <summary>
        /// Fault and close handler for the export's channels: it logs which channel failed, then
        /// throws ReplicationShutdownException, a type the catch blocks in this class treat as a
        /// reason to terminate.
        /// </summary>
        private void faultedHandler(object sender, EventArgs e)
        {
            string session = string.Empty;
            string endPoint = string.Empty;

            // Reading the session or address can fail on a broken channel; such errors are ignored
            // and "N/A" is logged instead.
            try
            {
                if (sender != null && sender is System.ServiceModel.IContextChannel)
                {
                    session = ((System.ServiceModel.IContextChannel)sender).SessionId;
                    System.ServiceModel.EndpointAddress address = ((System.ServiceModel.IContextChannel)sender).RemoteAddress;
                    if (address != null)
                    {
                        endPoint = address.Uri.ToString();
                    }
                }
            }
            catch
            {
            }
            string message = string.Format("Request channel ({0}, {1}) faulted or closed.",
                !string.IsNullOrEmpty(session) ? session : "N/A",
                !string.IsNullOrEmpty(endPoint) ? endPoint : "N/A");

            // Logging failures are swallowed so the shutdown exception below is always thrown.
            try
            {
                // use Logging.LogMessage, so that there is no loop call
                log4net.ILog logger = Logging.MyAppLogger;
                Logging.LogMessage(logger, message);
            }
            catch
            {
            }

            throw new ReplicationShutdownException(message);
        }
    }
}
