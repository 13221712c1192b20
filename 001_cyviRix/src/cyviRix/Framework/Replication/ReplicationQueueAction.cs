namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// What a replication queue job does (stored as an int in ReplicationQueue.Action).
    /// </summary>
    public enum ReplicationQueueAction
    {
        Add = 0,
        Insert = 1,
        Delete = 2,
        Merge = 3,
        DOWNLOAD = 4
    }
}
