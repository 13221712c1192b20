namespace ApplicationServer.Interfaces.Jobs
{
    /// <summary>What runs a job and shows its progress: percent done and a status message.</summary>
    public interface IJobHost
    {
        int StatusPercentComplete { get; set; }
        string StatusMessage { get; set; }
    }
}
