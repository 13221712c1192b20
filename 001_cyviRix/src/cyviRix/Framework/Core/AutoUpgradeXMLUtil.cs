namespace cyviRix.Framework.Core
{
    /// <summary>The automatic upgrade instructions a server keeps per machine (the upgrade XML's task types).</summary>
    public static class AutoUpgradeXMLUtil
    {
        /// <summary>Which check wrote the upgrade XML (stored as an int).</summary>
        public enum UpgradeTaskType
        {
            None = 0,
            AppServerVersionCheck = 1,
            DatabaseVersionCheck = 2
        }
    }
}
