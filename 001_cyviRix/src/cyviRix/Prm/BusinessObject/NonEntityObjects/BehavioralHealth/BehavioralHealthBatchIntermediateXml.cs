namespace cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth
{
    /// <summary>The intermediate XML of a behavioral health batch: the send counts of each channel.</summary>
    public class BehavioralHealthBatchIntermediateXml
    {
        public BehavioralHealthSendCounterData EmailMessagesSendCounters { get; set; } = new BehavioralHealthSendCounterData();
        public BehavioralHealthSendCounterData TextMessageSendCounters { get; set; } = new BehavioralHealthSendCounterData();
        public BehavioralHealthSendCounterData PortalMessageSendCounters { get; set; } = new BehavioralHealthSendCounterData();
    }
}
