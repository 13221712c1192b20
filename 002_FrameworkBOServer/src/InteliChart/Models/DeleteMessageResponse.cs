using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// The portal's answer to a message delete, with its result code.
    /// </summary>
    public class DeleteMessageResponse : PollBaseResponse
    {
        public DeleteMessageStatus ResultCode { get; set; }
    }
}
