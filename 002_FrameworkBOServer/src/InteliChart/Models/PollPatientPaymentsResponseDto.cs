using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Portal payments returned by a poll; Payments starts empty.
    /// </summary>
    public class PollPatientPaymentsResponseDto : PollBaseResponse
    {
        public List<PaymentDto> Payments { get; set; } = new List<PaymentDto>();
    }
}
