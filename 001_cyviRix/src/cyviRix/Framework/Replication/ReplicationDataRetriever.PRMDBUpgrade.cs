/*
 * Runs a version check through ReplicationUtilities against the master server's PRM database,
 * passing this machine's name, two assembly versions and the cache server's PRM database version.
 */
using System;
using ApplicationServer.Interfaces;
using cyviRix.FrameworkBO.Util;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Replication;

namespace cyviRix.Framework.Replication
{
    public abstract partial class ReplicationDataRetriever : IReplicationDataRetriever
	{
        public void UpgradePRMDB(ReplicationQueue cru, ServerRuntimeContext srtc)
        {
            string UpgradeXML = string.Empty;
            using (ReplicationUtilities service = new ReplicationUtilities())
            {
                // All version arguments are read from srtc before the call; the using block
                // disposes the service even if DoVersionCheck throws.
                service.DoVersionCheck(cru.Servers.MasterServer.PrmDatabase, Environment.MachineName, true,
                    srtc.GetAssemblyVersion("cyviRix.Prm.BusinessObject.dll"),
                    srtc.GetAssemblyVersion("Framework.dll"),
                    srtc.GetPRMDBVersion(cru.Servers.CacheServer.PrmDatabase), ref UpgradeXML);
            }
        }
    }
}
