using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Names the statement to send, passed to SaveStatementData as JSON.
    /// </summary>
    public class SendStatementDataCreatePayloadParameters
    {
        public Guid VendorStatementId { get; set; }
    }
}
