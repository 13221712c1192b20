using System.Xml.Linq;
using ApplicationServer.Interfaces;

namespace cyviRix.Prm.BusinessObject.Replication
{
    /// <summary>This build's settings replication sends along: its service contract version.</summary>
    public static class SystemSettings
    {
        /// <summary>&lt;ContractVersion Version=".."/&gt; of this build's replication contract (IReplicationUtilities).</summary>
        public static string ContractVersionXML
        {
            get { return new XElement("ContractVersion", new XAttribute("Version", typeof(IReplicationUtilities).Assembly.GetName().Version)).ToString(SaveOptions.DisableFormatting); }
        }
    }
}
