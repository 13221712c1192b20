using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Portal messages returned by a message poll; Messages starts empty.
    /// </summary>
    public class PollMessagesResponseDto : PollBaseResponse
    {
        public List<IcMessageDto> Messages { get; set; } = new List<IcMessageDto>();
    }
}
