/*
 * Fetches, applies and records replication merge and delete items for one cache machine, as part
 * of the ReplicationDataRetriever partial class. Most fetch methods share one shape: when isUpload
 * is true they open a WCF channel to the master server and run a contract-version call and then
 * the data call on that channel; otherwise they call a local ReplicationUtilities against the
 * cache server's PRM database. Each fetch attempt is retried up to five times under
 * ReplicationExceptionUtil's policy. ApplyMergeItemToDB wraps merge elements into a root/MergeItem
 * document and applies them to the cache database, then hands succeeded and failed elements to
 * RecordDeleteOrMergeChangesComplete, which posts one status per element. Host-name helpers decide
 * whether the initial-replication check reads the master or the cache database.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Replication;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO;
using cyviRix.FrameworkBO.Util;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Xml;
using cyviRix.Framework.Exceptions;
using System.Net;
using cyviRix.Prm.BusinessObject.Replication;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Net;
using System.Xml;
using cyviRix.FrameworkBO.Replication;

namespace cyviRix.Framework.Replication
{
    public abstract partial class ReplicationDataRetriever : IReplicationDataRetriever
    {
        #region IReplicationDataRetriever Members

        /// <summary>
        /// Applies the merge items.
        /// </summary>
        /// <param name="cacheMachineUid">The cache machine uid.</param>
        /// <param name="isUpload">if set to <c>true</c> [is upload].</param>
        /// <param name="mergeElementToProcess">The merge elements to process.</param>
        protected void ApplyMergeItemToDB(Guid cacheMachineUid, bool isUpload, List<XmlElement> mergeElementToProcess)
        {
            // Null or empty input does nothing, which also keeps the unseeded Aggregate below from
            // throwing InvalidOperationException on an empty sequence. The uid list handed to
            // ApplyDeleteOrMerge is read after the try even when the call threw, so partial
            // success is still recorded.
            if (mergeElementToProcess != null && mergeElementToProcess.Count() > 0)
            {
                List<Guid> successfulDeleteOrMergeElementUids = new List<Guid>();
                Exception catchException = null;
                string exceptionDetail = string.Empty;
                try
                {
                    // Each element becomes a tab-indented line holding its OuterXml and a CRLF,
                    // joined in input order.
                    string mergeInfo = mergeElementToProcess.Select(s => "\t\t" + s.OuterXml + "\r\n").Aggregate((current, next) => current + next);
                    // For two elements A and B this yields <root>, then <MergeItem> directly
                    // followed by the A and B lines, a tab and </MergeItem>, then </root>. Unlike
                    // the DeleteItem layout built at the end of this file, no line break follows
                    // the opening MergeItem tag.
                    mergeInfo = string.Format("<{0}>\r\n\t<{1}>{2}\t</{1}>\r\n</{0}>",
                        "root",
                        "MergeItem",
                        mergeInfo);
                    using (ReplicationUtilities repUtil = new ReplicationUtilities())
                    {
                        // The apply always targets the cache server's PRM database under this
                        // machine's name; isUpload is only passed along to the call.
                        repUtil.ApplyDeleteOrMerge(
                            _servers.CacheServer.PrmDatabase,
                            System.Environment.MachineName,
                            cacheMachineUid,
                            isUpload,
                            mergeInfo,
                            successfulDeleteOrMergeElementUids,
                            out exceptionDetail);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is held rather than rethrown at once, so that the outcome of
                    // each element can be recorded before it propagates.
                    catchException = ex;
                    Logging.LogError(Logger, string.Format("Error occurs in {0}", this.GetType().ToString()), ex);
                }

                // With no successful uids the list stays the whole input, and the failure path
                // then records every element.
                List<XmlElement> mergeElementsThatFailed = mergeElementToProcess;
                if (successfulDeleteOrMergeElementUids.Count() > 0)
                {
                    // The join keeps elements whose ReplicationQueueUid attribute parses to a uid
                    // in the successful list, so the variable now holds the succeeded elements. An
                    // element appears once per matching uid, and an attribute that does not parse
                    // is keyed by Guid.Empty.
                    mergeElementsThatFailed = mergeElementToProcess.Join(
                        successfulDeleteOrMergeElementUids,
                        (s) =>
                        {
                            Guid replicationQueueUid;
                            if (!_format.TryParse(s.GetAttribute("ReplicationQueueUid"), out replicationQueueUid))
                            {
                                replicationQueueUid = Guid.Empty;
                            }
                            return replicationQueueUid;
                        },
                        (t) => t,
                        (s, t) => s).ToList();
                    // The empty exception string makes RecordDeleteOrMergeChangesComplete post
                    // Succeeded for these elements.
                    RecordDeleteOrMergeChangesComplete(cacheMachineUid, isUpload, string.Empty, mergeElementsThatFailed);
                }

                if (catchException != null)
                {
                    // When any uid came back as successful, this swaps the list for its complement,
                    // leaving only the elements not yet recorded as succeeded. For example, 5
                    // elements with 3 succeeded leaves 2 to record as failed.
                    if ((mergeElementsThatFailed != null) && (successfulDeleteOrMergeElementUids.Count() > 0))
                    {
                        // This Except overload takes a comparison lambda and matches elements by
                        // OuterXml text, so two input elements with identical markup count as the
                        // same element.
                        mergeElementsThatFailed = mergeElementToProcess.Except(mergeElementsThatFailed, (s, t) => s.OuterXml.Equals(t.OuterXml)).ToList();
                    }
                    // If nothing succeeded, every input element is recorded as failed. If every
                    // element succeeded, none is recorded again.
                    if (mergeElementsThatFailed == null)
                    {
                        mergeElementsThatFailed = mergeElementToProcess;
                    }
                    // Passing the exception text turns the posted status into StatusToPostIfFails
                    // for each listed element.
                    RecordDeleteOrMergeChangesComplete(cacheMachineUid, isUpload, catchException.ToString(), mergeElementsThatFailed);
                    // Raised only after both the success and failure records are posted, so the
                    // caller still sees the failure.
                    throw catchException;
                }
            }
        }
        /// <summary>
        /// Asks LoadMergeItemXML for the merge item of one table row and reshapes its root/object
        /// elements into the same root/MergeItem layout that ApplyMergeItemToDB builds. An empty or
        /// null lookup is logged and returned as it is.
        /// </summary>
        protected string GenerateMergeXML(Guid cacheMachineUid, bool isUpload, string tableName, object objectValue, long lastSyncReceivedAnchor)
        {
            string xmlStringResult = LoadMergeItemXML(cacheMachineUid, isUpload, tableName, objectValue);
            if (string.IsNullOrEmpty(xmlStringResult))
            {
                Logging.LogError(Logger, string.Format("Unable to locate merge info of '{0}', '{1}' ", tableName, objectValue));
                return xmlStringResult;
            }
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xmlStringResult);
                // Only object elements directly under root are carried over; any other content of
                // the loaded XML is dropped.
                var nodesToProcess = doc.SelectNodes("root/object").OfType<XmlElement>();
                // With no root/object element, the unseeded Aggregate throws
                // InvalidOperationException, which leaves the method once the finally block has
                // run; malformed XML likewise throws from LoadXml.
                xmlStringResult = string.Format("<{0}>\r\n\t<{1}>{2}\t</{1}>\r\n</{0}>",
                    "root",
                    "MergeItem",
                    nodesToProcess.Select(s => "\t\t" + s.OuterXml + "\r\n").Aggregate((current, next) => current + next));
            }
            finally
            {
                doc = null;
            }
            return xmlStringResult;

        }
        /// <summary>
        /// Looks up referenced key values for tableName, columnName and objectValue: from the
        /// master server over WCF when isUpload is true, and from the local cache database
        /// otherwise. The loop makes at most five attempts; break ends it after the first success,
        /// and the finally block still disposes that attempt's channel.
        /// </summary>
        protected string RetrieveReferencedToFailedCommit(Guid cacheMachineUid, bool isUpload, string tableName, string columnName, object objectValue, long lastSyncReceivedAnchor)
        {
            string xmlStringResult = string.Empty;
            bool disposeAndCloseConnection = false;
            for (int oCnt = 0; oCnt < 5; oCnt++)
            {
                WCFClientChannel<IReplicationUtilities> ch = null;
                try
                {
                    if (isUpload)
                    {
                        // 5.3 PERSISTENT CONNECTION
                        var serverRuntimeContext = ServerRuntimeContext.CurrentRuntimeContext;
                        // This check sits inside the try, so a missing runtime context is handled
                        // like any other exception and goes through HandleRetry. In
                        // LoadMergeItemXML the same check runs before the loop and throws at once.
                        if (serverRuntimeContext == null)
                            throw new ApplicationException("Failed to get server runtime context - required for replication VersionCheck");
                        ch = WCFConnectionCache.GetClient<IReplicationUtilities>(
                            Servers.MasterServer.GetURI, null, null);
                        var UpgradeXML = "";
                        // The contract-version call runs on the same channel before the data call,
                        // so a failure there ends the attempt before GetReferencedKeyValue is
                        // sent.
                        WCFConnectionCache.Invoke<IReplicationUtilities>(
                            (s) =>
                            {
                                UpgradeXML = s.GetContractVersion(SystemSettings.ContractVersionXML);
                            }, ch);


                        xmlStringResult = WCFConnectionCache.Invoke<IReplicationUtilities, string>(s =>
                            {
                                string returnItem = s.GetReferencedKeyValue(
                                    Servers.CacheServer.PrmDatabase,
                                    System.Environment.MachineName,
                                    cacheMachineUid,
                                    tableName,
                                    columnName,
                                    objectValue,
                                    lastSyncReceivedAnchor);
                                return returnItem;
                            }, ch);
                    }
                    else
                    {
                        using (ReplicationUtilities repUtil = new ReplicationUtilities())
                        {
                            xmlStringResult = repUtil.GetReferencedKeyValue(Servers.CacheServer.PrmDatabase,
                                System.Environment.MachineName,
                                cacheMachineUid,
                                tableName,
                                columnName,
                                objectValue,
                                lastSyncReceivedAnchor);
                        }
                    }
                    break;
                }

                catch (Exception e)
                {
                    // The flag is set from this exception before the retry decision, so the
                    // finally block passes it to DisposeConnection whether the loop continues or
                    // rethrows.
                    disposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(e);
                    // HandleRetry receives the zero-based attempt number. If it still asks for a
                    // retry on the fifth attempt, the loop ends and the method returns an empty
                    // string without throwing.
                    if (ReplicationExceptionUtil.HandleRetry(e, oCnt))
                    {
                        continue;
                    }
                    else
                        throw;
                }
                finally
                {
                    // The returned channel is stored back into ch; on the local path ch is still
                    // null when it is passed.
                    ch = ReplicationUtilities.DisposeConnection(ch, ref disposeAndCloseConnection);
                }
            }
            return xmlStringResult;
        }
        /// <summary>
        /// Retrieves object XML for a request document, using the same master-or-local choice and
        /// five-attempt retry loop as RetrieveReferencedToFailedCommit.
        /// </summary>
        protected string GetObjectXML(Guid cacheMachineUid, bool isUpload, string objectToRetrieveXML)
        {
            string xmlStringResult = string.Empty;
            bool disposeAndCloseConnection = false;
            // Input that is null, empty or does not begin with the literal <root> returns an empty
            // string without any call; leading whitespace or an XML declaration also fails this
            // test.
            if (string.IsNullOrEmpty(objectToRetrieveXML) || !objectToRetrieveXML.StartsWith("<root>"))
                return xmlStringResult;
            for (int oCnt = 0; oCnt < 5; oCnt++)
            {
                WCFClientChannel<IReplicationUtilities> ch = null;
                try
                {
                    if (isUpload)
                    {
                        // 5.3 PERSISTENT CONNECTION
                        var serverRuntimeContext = ServerRuntimeContext.CurrentRuntimeContext;
                        if (serverRuntimeContext == null)
                            throw new ApplicationException("Failed to get server runtime context - required for replication VersionCheck");
                        ch = WCFConnectionCache.GetClient<IReplicationUtilities>(
                            Servers.MasterServer.GetURI, null, null);
                        var UpgradeXML = "";
                        WCFConnectionCache.Invoke<IReplicationUtilities>(
                            (s) =>
                            {
                                UpgradeXML = s.GetContractVersion(SystemSettings.ContractVersionXML);
                            }, ch);

                        xmlStringResult = WCFConnectionCache.Invoke<IReplicationUtilities, string>(s =>
                                                {
                                                    string returnItem = s.GetObjectXML(
                                                        Servers.CacheServer.PrmDatabase,
                                                        System.Environment.MachineName,
                                                        cacheMachineUid,
                                                        objectToRetrieveXML
                                                        );
                                                    return returnItem;
                                                }, ch);
                    }
                    else
                    {
                        using (ReplicationUtilities repUtil = new ReplicationUtilities())
                        {
                            xmlStringResult = repUtil.GetObjectXML(Servers.CacheServer.PrmDatabase,
                                   System.Environment.MachineName,
                                   cacheMachineUid,
                                   objectToRetrieveXML);
                        }
                    }
                    break;
                }
                catch (Exception e)
                {
                    disposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(e);
                    if (ReplicationExceptionUtil.HandleRetry(e, oCnt))
                    {
                        continue;
                    }
                    else
                        throw;
                }
                finally
                {
                    ch = ReplicationUtilities.DisposeConnection(ch, ref disposeAndCloseConnection);
                }
            }
            return xmlStringResult;
        }

        /// <summary>
        /// Follows the same flow as GetObjectXML, including its &lt;root&gt; guard and retry loop;
        /// only the remote operation differs, which here is GetObjectByFilterXML.
        /// </summary>
        protected string GetObjectByFilterXML(Guid cacheMachineUid, bool isUpload, string objectToRetrieveXML)
        {
            string xmlStringResult = string.Empty;
            bool disposeAndCloseConnection = false;
            if (string.IsNullOrEmpty(objectToRetrieveXML) || !objectToRetrieveXML.StartsWith("<root>"))
                return xmlStringResult;
            for (int oCnt = 0; oCnt < 5; oCnt++)
            {
                WCFClientChannel<IReplicationUtilities> ch = null;
                try
                {
                    if (isUpload)
                    {
                        // 5.3 PERSISTENT CONNECTION
                        var serverRuntimeContext = ServerRuntimeContext.CurrentRuntimeContext;
                        if (serverRuntimeContext == null)
                            throw new ApplicationException("Failed to get server runtime context - required for replication VersionCheck");
                        ch = WCFConnectionCache.GetClient<IReplicationUtilities>(
                            Servers.MasterServer.GetURI, null, null);
                        var UpgradeXML = "";
                        WCFConnectionCache.Invoke<IReplicationUtilities>(
                            (s) =>
                            {
                                UpgradeXML = s.GetContractVersion(SystemSettings.ContractVersionXML);
                            }, ch);

                        xmlStringResult = WCFConnectionCache.Invoke<IReplicationUtilities, string>(s =>
                                                {
                                                    string returnItem = s.GetObjectByFilterXML(
                                                        Servers.CacheServer.PrmDatabase,
                                                        System.Environment.MachineName,
                                                        cacheMachineUid,
                                                        objectToRetrieveXML
                                                        );
                                                    return returnItem;
                                                }, ch);
                    }
                    else
                    {
                        using (ReplicationUtilities repUtil = new ReplicationUtilities())
                        {
                            xmlStringResult = repUtil.GetObjectByFilterXML(Servers.CacheServer.PrmDatabase,
                                   System.Environment.MachineName,
                                   cacheMachineUid,
                                   objectToRetrieveXML);
                        }
                    }
                    break;
                }
                catch (Exception e)
                {
                    disposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(e);
                    if (ReplicationExceptionUtil.HandleRetry(e, oCnt))
                    {
                        continue;
                    }
                    else
                        throw;
                }
                finally
                {
                    ch = ReplicationUtilities.DisposeConnection(ch, ref disposeAndCloseConnection);
                }
            }
            return xmlStringResult;
        }

        /// <summary>
        /// Unlike the other fetchers, this always goes to the master server over WCF, whatever
        /// isUpload is. It asks for the row's entry of the MergeItem queue type, passed as its
        /// integer value.
        /// </summary>
        protected string LoadMergeItemXML(Guid cacheMachineUid, bool isUpload, string tableName, object objectValue)
        {

            string xmlStringResult = string.Empty;
            // Checked once before the loop, so a missing runtime context throws
            // ApplicationException directly instead of passing through the retry policy.
            var serverRuntimeContext = cyviRix.Framework.Context.ServerRuntimeContext.CurrentRuntimeContext;
            if (serverRuntimeContext == null)
                throw new ApplicationException("Failed to get server runtime context - required for replication VersionCheck");
            bool disposeAndCloseConnection = false;
            for (int oCnt = 0; oCnt < 5; oCnt++)
            {


                WCFClientChannel<IReplicationUtilities> ch = null;
                try
                {
                    ch = WCFConnectionCache.GetClient<IReplicationUtilities>(
                    Servers.MasterServer.GetURI, null, null);
                    var UpgradeXML = "";
                    WCFConnectionCache.Invoke<IReplicationUtilities>(
                        (s) =>
                        {
                            UpgradeXML = s.GetContractVersion(SystemSettings.ContractVersionXML);
                        }, ch);

                    xmlStringResult = WCFConnectionCache.Invoke<IReplicationUtilities, string>(s =>
                    {
                        string returnItem = s.LoadMergeItemXML(
                            Servers.CacheServer.PrmDatabase,
                            System.Environment.MachineName,
                            cacheMachineUid,
                            (int)ReplicationQueueType.MergeItem,
                            tableName,
                            objectValue
                            );
                        return returnItem;
                    }, ch);
                    break;
                }
                catch (Exception e)
                {
                    disposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(e);
                    if (ReplicationExceptionUtil.HandleRetry(e, oCnt))
                    {
                        continue;
                    }
                    else
                        throw;
                }
                finally
                {
                    ch = ReplicationUtilities.DisposeConnection(ch, ref disposeAndCloseConnection);
                }
            }
            return xmlStringResult;
        }
        /// <summary>
        /// Records the delete or merge changes complete.
        /// </summary>
        /// <param name="cacheMachineUid">The cache machine uid.</param>
        /// <param name="isUpload">if set to <c>true</c> [is upload].</param>
        /// <param name="exception">The exception.</param>
        /// <param name="mergeElementsToProcess">The merge elements to process.</param>
        protected void RecordDeleteOrMergeChangesComplete(Guid cacheMachineUid, bool isUpload, string exception, List<XmlElement> mergeElementsToProcess)
        {
            // Posts one RecordChangesComplete call per element; null or empty input posts nothing.
            // For each element the tableName, ReplicationQueueUid and ObjectUid attributes are
            // read, and a uid that does not parse becomes Guid.Empty.
            if (mergeElementsToProcess != null && mergeElementsToProcess.Count() > 0)
            {
                foreach (XmlElement e in mergeElementsToProcess)
                {
                    string tableName = e.GetAttribute("tableName");
                    Guid replicationQueueUid;
                    if (!_format.TryParse(e.GetAttribute("ReplicationQueueUid"), out replicationQueueUid))
                    {
                        replicationQueueUid = Guid.Empty;
                    }
                    Guid objectUid;
                    if (!_format.TryParse(e.GetAttribute("ObjectUid"), out objectUid))
                    {
                        objectUid = Guid.Empty;
                    }
                    // Any non-empty exception text means failure: the status then comes from
                    // StatusToPostIfFails, and otherwise it is Succeeded.
                    ReplicationQueueStatus statusToPost = (string.IsNullOrEmpty(exception)) ? ReplicationQueueStatus.Succeeded : this.StatusToPostIfFails;
                    // On success the merge target is ReplicationConstants.GuidDone; on failure it
                    // is the element's own ObjectUid. The next line makes objectUid equal to this
                    // target, so the same uid is passed twice below.
                    Guid objectMergeUidTo = (statusToPost == ReplicationQueueStatus.Succeeded) ? ReplicationConstants.GuidDone : objectUid;
                    objectUid = objectMergeUidTo;
                    // When ProcessStartDateTime is null, the current UTC time is read per element,
                    // so elements of one batch can carry slightly different start times.
                    DateTime processStartDateTime = (ProcessStartDateTime == null) ? DateTime.UtcNow : (DateTime)ProcessStartDateTime;
                    // Looked up per element, since elements of one batch may name different
                    // tables.
                    long processSyncVersion = GetProcessSyncVersion(_dbContext, tableName);

                    // The error flag passed near the end mirrors the status choice: it is true
                    // exactly when exception text is present.
                    RecordChangesComplete(Servers, isUpload, replicationQueueUid, processStartDateTime,
                        objectUid, statusToPost, tableName, objectMergeUidTo, cacheMachineUid,
                        Servers.CacheServer.PrmDatabase, string.Empty, string.Empty, string.Empty, exception, !string.IsNullOrEmpty(exception), processSyncVersion);
                }
            }
        }

        #region IsReplicatedDB


        /// <summary>
        /// Asks a local ReplicationUtilities whether the cache server's PRM database is replicated,
        /// identified together with this machine's name.
        /// </summary>
        protected bool IsReplicatedDB(Guid cacheMachineUid, bool isUpload)
        {
            using (ReplicationUtilities repUtil = new ReplicationUtilities())
            {
                return repUtil.IsReplicatedDB(_servers.CacheServer.PrmDatabase, System.Environment.MachineName);
            }
        }

        #endregion

        /// <summary>
        /// Chooses which database to ask about global replication completion by comparing this
        /// machine's name with short host names taken from the configured servers. masterRootHost
        /// starts as the short name of the cache server, and cacheRootHost as that of the master
        /// server.
        /// </summary>
        protected bool IsInitalReplicationCompleted(Guid cacheMachineUid)
        {
            bool retVal = false;
            using (ReplicationUtilities repUtil = new ReplicationUtilities())
            {
                string cacheRootHost = null;
                string masterRootHost = null;
                masterRootHost = getRootServerName(Servers.CacheServer.Server);
                cacheRootHost = getRootServerName(Servers.MasterServer.Server);

                // When the cache server is configured as localhost, masterRootHost is replaced by
                // this host's DNS name, unless the machine already matches the master's short
                // name, ignoring case. This runs first because the next check reads the possibly
                // replaced masterRootHost.
                if (Servers.CacheServer.Server.ToUpper() == "LOCALHOST" && System.Environment.MachineName.ToUpper() != cacheRootHost.ToUpper())
                {
                    masterRootHost = System.Net.Dns.GetHostName();
                }
                // Mirror case for a master configured as localhost: cacheRootHost is replaced by
                // the DNS host name unless the machine already matches masterRootHost.
                if (Servers.MasterServer.Server.ToUpper() == "LOCALHOST" && System.Environment.MachineName.ToUpper() != masterRootHost.ToUpper())
                {
                    cacheRootHost = System.Net.Dns.GetHostName();
                }

                // This comparison is case-sensitive, unlike the two above. Example: with cache
                // server localhost, master srv2.corp and machine APP7, cacheRootHost is srv2 and
                // masterRootHost becomes the DNS host name; APP7 differs from srv2, so the cache
                // database is queried.
                if (System.Environment.MachineName == cacheRootHost)
                {
                    // When the machine is the host named by cacheRootHost, the master's PRM
                    // database is queried.
                    retVal = repUtil.IsGlobalReplicationComplete(Servers.MasterServer.PrmDatabase, System.Environment.MachineName,
                         cacheMachineUid);
                }
                else
                {// go against local
                    retVal = repUtil.IsGlobalReplicationComplete(Servers.CacheServer.PrmDatabase, System.Environment.MachineName,
                         cacheMachineUid);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Reduces a server name to its first DNS label. An IP address is first resolved by a
        /// reverse lookup, which throws if the lookup fails; a dotted name is cut at its first dot,
        /// so srv2.corp gives srv2; any other name is returned unchanged. The IP test comes first
        /// so that an IPv4 address is not cut to its first octet.
        /// </summary>
        public static string getRootServerName(string serverName)
        {
            System.Net.IPAddress ip;
            string rootServerName = string.Empty;
            if (System.Net.IPAddress.TryParse(serverName, out ip))// it's an ip address
            {
                System.Net.IPHostEntry entry = System.Net.Dns.GetHostEntry(serverName);
                if (entry != null)
                {
                    rootServerName = entry.HostName;
                    if (rootServerName.Contains("."))
                    {
                        rootServerName = rootServerName.Substring(0, rootServerName.IndexOf(".", StringComparison.Ordinal));
                    }
                }
            }
            else if (serverName.Contains("."))
            {
                rootServerName = serverName.Substring(0, serverName.IndexOf(".", StringComparison.Ordinal));
            }
            else
            {
                rootServerName = serverName;
            }
            return rootServerName;


        }
        /// <summary>
        /// Asks which cache machines are referenced by the request document, with the same
        /// &lt;root&gt; guard, master-or-local choice and retry loop as GetObjectXML.
        /// </summary>
        protected string GetCacheMachineReferenced(Guid cacheMachineUid, bool isUpload, string objectToRetrieveXML)
        {
            string xmlStringResult = string.Empty;
            bool disposeAndCloseConnection = false;
            if (string.IsNullOrEmpty(objectToRetrieveXML) || !objectToRetrieveXML.StartsWith("<root>"))
                return xmlStringResult;
            for (int oCnt = 0; oCnt < 5; oCnt++)
            {
                WCFClientChannel<IReplicationUtilities> ch = null;
                try
                {
                    if (isUpload)
                    {
                        // 5.3 PERSISTENT CONNECTION
                        var serverRuntimeContext = ServerRuntimeContext.CurrentRuntimeContext;
                        if (serverRuntimeContext == null)
                            throw new ApplicationException("Failed to get server runtime context - required for replication VersionCheck");
                        ch = WCFConnectionCache.GetClient<IReplicationUtilities>(
                            Servers.MasterServer.GetURI, null, null);
                        var UpgradeXML = "";
                        WCFConnectionCache.Invoke<IReplicationUtilities>(
                            (s) =>
                            {
                                UpgradeXML = s.GetContractVersion(SystemSettings.ContractVersionXML);
                            }, ch);

                        xmlStringResult = WCFConnectionCache.Invoke<IReplicationUtilities, string>(s =>
                        {
                            string returnItem = s.GetCacheMachineReferenced(
                                Servers.CacheServer.PrmDatabase,
                                System.Environment.MachineName,
                                cacheMachineUid,
                                objectToRetrieveXML);
                            return returnItem;
                        }, ch);
                    }
                    else
                    {
                        using (ReplicationUtilities repUtil = new ReplicationUtilities())
                        {
                            xmlStringResult = repUtil.GetCacheMachineReferenced(Servers.CacheServer.PrmDatabase,
                                System.Environment.MachineName,
                                cacheMachineUid,
                                objectToRetrieveXML);
                        }
                    }
                    break;
                }

                catch (Exception e)
                {
                    disposeAndCloseConnection = ReplicationExceptionUtil.IsDisposeAndCloseConection(e);
                    if (ReplicationExceptionUtil.HandleRetry(e, oCnt))
                    {
                        continue;
                    }
                    else
                        throw;
                }
                finally
                {
                    ch = ReplicationUtilities.DisposeConnection(ch, ref disposeAndCloseConnection);
                }
            }
            return xmlStringResult;
        }

        /// <summary>
        /// Narrows deleteOrMergeInfo, passed by ref, to the DeleteItem objects whose table name and
        /// value appear among the reference-constraint failures. failedToCommitXML is returned
        /// unchanged in every case. When either input lacks its expected root prefix,
        /// deleteOrMergeInfo is cleared.
        /// </summary>
        protected string RemoveSuccessfulCommitDeleteOrMergeItem(string failedToCommitXML, ref string deleteOrMergeInfo)
        {
            if (string.IsNullOrEmpty(failedToCommitXML) || !failedToCommitXML.StartsWith("<FailedToCommitTables>") ||
                string.IsNullOrEmpty(deleteOrMergeInfo) || !deleteOrMergeInfo.StartsWith("<root>"))
            {
                deleteOrMergeInfo = string.Empty;
                return failedToCommitXML;
            }
            XmlDocument doc = new XmlDocument();
            XmlDocument docDelOrMergeInfo = new XmlDocument();
            List<XmlElement> failedToCommitElements = null;
            List<XmlElement> deleteOrMergeElement = null;
            try
            {
                doc.LoadXml(failedToCommitXML);
                docDelOrMergeInfo.LoadXml(deleteOrMergeInfo);
                // Delete objects are read only when at least one failed table was found; otherwise
                // deleteOrMergeElement stays null and deleteOrMergeInfo ends up empty.
                failedToCommitElements = doc.SelectNodes("FailedToCommitTables/REFERENCE_Constraint/object/table").OfType<XmlElement>().ToList();
                if (failedToCommitElements != null && failedToCommitElements.Count() > 0)
                {
                    // Only objects under root/DeleteItem are considered, so any MergeItem content
                    // in deleteOrMergeInfo is dropped from the result.
                    deleteOrMergeElement = docDelOrMergeInfo.SelectNodes("root/DeleteItem/object").OfType<XmlElement>().ToList();
                }

                if (deleteOrMergeElement != null && deleteOrMergeElement.Count() > 0)
                {
                    // Both sides are keyed as name::value, the delete side taking it from the
                    // object's first table child. Example: a failed table Orders/12 with delete
                    // objects for Orders/12 and Orders/13 keeps only the Orders/12 object. A
                    // delete object with no table child makes GetAttribute throw
                    // NullReferenceException, and an object that matches several failed entries is
                    // kept once per match.
                    deleteOrMergeElement = deleteOrMergeElement.Join(
                                        failedToCommitElements,
                                        (s) =>
                                        {
                                            XmlElement tableElement = (XmlElement)s.SelectSingleNode("table");
                                            string t1 = tableElement.GetAttribute("name");
                                            string t2 = tableElement.GetAttribute("value");
                                            return string.Format("{0}::{1}", t1, t2);
                                        },
                                        (t) =>
                                        {
                                            string t1 = t.GetAttribute("name");
                                            string t2 = t.GetAttribute("value");
                                            return string.Format("{0}::{1}", t1, t2);
                                        },
                                        (s, t) => s).ToList();
                }
                if (deleteOrMergeElement != null && deleteOrMergeElement.Count() > 0)
                {
                    // Rebuilt with a line break after the opening DeleteItem tag and each object
                    // on its own tab-indented line.
                    deleteOrMergeInfo = string.Format("<{0}>\r\n\t<{1}>\r\n{2}\t</{1}>\r\n</{0}>",
                        "root",
                        "DeleteItem",
                        deleteOrMergeElement.Select(s => "\t\t" + s.OuterXml + "\r\n").Aggregate((current, next) => current + next));
                }
                else
                {
                    deleteOrMergeInfo = string.Empty;
                }
            }
            finally
            {
                doc = null;
                docDelOrMergeInfo = null;
                failedToCommitElements = null;
                deleteOrMergeElement = null;
            }
            return failedToCommitXML;
        }
        #endregion
    }
}
