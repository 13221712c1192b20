using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Intake payments returned by a poll; IntakePayments starts empty.
    /// </summary>
    public class PollIntakeTransactionInfoResponseDto : PollBaseResponse
    {
        public List<IntakeTransactionInfoDto> IntakePayments { get; set; } = new List<IntakeTransactionInfoDto>();
    }
}
