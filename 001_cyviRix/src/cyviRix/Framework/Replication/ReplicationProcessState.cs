namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// What a cache server's replication cycle does (stored as ReplicationSettings.IntegerValue).
    /// </summary>
    public enum ReplicationProcessState
    {
        None = 0,
        UploadOnly = 1,
        DownloadOnly = 2,
        PurgeExpired = 3
    }
}
