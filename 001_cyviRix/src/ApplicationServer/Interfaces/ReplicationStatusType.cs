namespace ApplicationServer.Interfaces
{
    /// <summary>What a replication status row records (the @statusType of the status procedures).</summary>
    public enum ReplicationStatusType
    {
        Info = 0,
        Replication = 1,
        UploadQueue = 2,
        DownloadQueue = 3,
        UploadQueueCount = 4,
        DownloadQueueCount = 5,
        InitUploadQueue = 6,
        InitDownloadQueue = 7,
        ProcessUploadStart = 8,
        ProcessUploadComplete = 9,
        ProcessDownloadStart = 10,
        ProcessDownloadComplete = 11
    }
}
