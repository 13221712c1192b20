namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// One changed row: what happened to it, its column values, and the change context and version it came with.
    /// </summary>
    public interface IChangeValues
    {
        ChangeValueOperations Operation { get; }
        object[] Values { get; }
        string ChangeContext { get; }
        long? ChangeVersion { get; }
    }
}
