namespace cyviRix.Framework.Replication
{
    /// <summary>A progress record of a replication run: the number of items to do, or the number done.</summary>
    public enum ProgressRecordType
    {
        ItemTotal,
        RecordProcessed
    }
}
