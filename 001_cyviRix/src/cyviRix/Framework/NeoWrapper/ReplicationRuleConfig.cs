using System.Collections.Generic;
using System.Linq;
using System.Xml;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Util;

namespace cyviRix.Framework.NeoWrapper
{
    /// <summary>
    /// The replication rules (&lt;tables&gt; with one &lt;table name=... /&gt; per replicated table and its filters and
    /// flags), read once from the "Replication.RuleConfig" replication setting and kept for the process.
    /// </summary>
    public static class ReplicationRuleConfig
    {
        public const string SettingName = "Replication.RuleConfig";

        private static readonly object _lock = new object();

        /// <summary>The loaded rules; LoadReplicationConfig fills it.</summary>
        public static XmlDocument XmlDocument { get; private set; }

        /// <summary>Reads the rules from the database unless they are loaded already and reload is false.</summary>
        public static void LoadReplicationConfig(IDBContext dbContext, bool reload)
        {
            lock (_lock)
            {
                if (XmlDocument != null && !reload)
                {
                    return;
                }
                using (ObjectContext context = dbContext.GetObjectContext("ReplicationRuleConfig"))
                {
                    ReplicationSettings setting = new ReplicationSettingsFactory(context).FindFirst("Name = {0}", SettingName);
                    var document = new XmlDocument();
                    document.LoadXml(string.IsNullOrEmpty(setting?.XMLValue) ? "<tables/>" : setting.XMLValue);
                    XmlDocument = document;
                }
            }
        }

        /// <summary>The rules; loaded from dbContext first when one is given.</summary>
        public static XmlDocument GetReplicationRuleConfig(IDBContext dbContext, bool reload)
        {
            if (dbContext != null)
            {
                LoadReplicationConfig(dbContext, reload);
            }
            return XmlDocument;
        }

        /// <summary>
        /// A copy of the rules without the tables that have no entity class; the rules of the running server's
        /// database are read first when none are loaded.
        /// </summary>
        public static XmlDocument GetConfigXmlWithEntityMapValidation()
        {
            if (XmlDocument == null && cyviRix.Framework.Context.ServerRuntimeContext.CurrentRuntimeContext?.DBConnection != null)
            {
                LoadReplicationConfig(cyviRix.Framework.Context.ServerRuntimeContext.CurrentRuntimeContext.DBConnection, false);
            }
            var document = (XmlDocument)XmlDocument.Clone();
            foreach (XmlElement table in document.SelectNodes("//tables/table").Cast<XmlElement>().ToList())
            {
                try
                {
                    DefaultEntityMapFactory.SharedInstance.GetMap(table.GetAttribute("name"));
                }
                catch (NeoException)
                {
                    table.ParentNode.RemoveChild(table);
                }
            }
            return document;
        }

        /// <summary>The tables flagged CommonDB (kept in the common database every cache server shares).</summary>
        public static List<XmlElement> GetCommonDBTableElements()
        {
            return XmlDocument.SelectNodes("//tables/table").Cast<XmlElement>()
                .Where(t => bool.TryParse(t.GetAttribute("CommonDB"), out bool common) && common).ToList();
        }

        public static bool IsCommonDBTableElement(string tableName)
        {
            return GetCommonDBTableElements().Any(t => t.GetAttribute("name") == tableName);
        }
    }
}
