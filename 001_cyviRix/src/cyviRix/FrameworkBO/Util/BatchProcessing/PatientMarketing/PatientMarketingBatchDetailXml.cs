using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.PatientMarketing
{
    /// <summary>
    /// The BatchProcessDetail.DetailXml of a patient marketing batch: the patient and the status of each send.
    /// </summary>
    public class PatientMarketingBatchDetailXml
    {
        public Guid PatientUid { get; set; }
        public string PatientName { get; set; }
        public List<SendStatus> SendStatuses { get; set; } = new List<SendStatus>();

        public void AddSendStatus(SendStatus sendStatus)
        {
            SendStatuses.Add(sendStatus);
        }
    }
}
