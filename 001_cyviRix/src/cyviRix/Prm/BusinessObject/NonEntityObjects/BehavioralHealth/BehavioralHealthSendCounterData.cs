namespace cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth
{
    /// <summary>Messages sent and failed on one channel.</summary>
    public class BehavioralHealthSendCounterData
    {
        public int SendSuccessCount { get; set; }
        public int SendFailedCount { get; set; }
    }
}
