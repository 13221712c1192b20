namespace cyviRix.Prm.BusinessObject.Replication
{
    /// <summary>The kind of replication queue a job is read from (passed to the master as an int).</summary>
    public enum ReplicationQueueType
    {
        Upload = 0,
        Download = 1,
        DeleteItem = 2,
        MergeItem = 3
    }
}
