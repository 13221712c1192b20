using System;
using System.Collections.Generic;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth
{
    /// <summary>
    /// The detail XML of one patient of a behavioral health batch: the patient and the history of the
    /// messages sent to them, by channel, and of the sends that failed.
    /// </summary>
    public class BehavioralHealthBatchDetailXml
    {
        public Guid PatientUid { get; set; }
        public string PatientName { get; set; }
        public List<SendHistoryData> SendEmailHistory { get; set; } = new List<SendHistoryData>();
        public List<SendHistoryData> SendTextMessageHistory { get; set; } = new List<SendHistoryData>();
        public List<SendHistoryData> SendFailedHistory { get; set; } = new List<SendHistoryData>();

        public void AddSendEmailHistory(SendHistoryData sendHistory) { SendEmailHistory.Add(sendHistory); }
        public void AddSendTextMessageHistory(SendHistoryData sendHistory) { SendTextMessageHistory.Add(sendHistory); }
        public void AddSendFailedHistory(SendHistoryData sendHistory) { SendFailedHistory.Add(sendHistory); }
    }
}
