namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// The state of a replication queue job (stored as an int in ReplicationQueue.Status).
    /// </summary>
    public enum ReplicationQueueStatus
    {
        NotProcessed = 0,
        InProgress = 1,
        Done = 2,
        Succeeded = 3,
        Fail = 4,
        Error = 5,
        WAITING = 6,
        FAILED = 7,
        PERM_FAILED = 8,
        IGNORE = 9,
        DELETE = 10
    }
}
