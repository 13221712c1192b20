/*
 * Lists message headers with a total count, plus the state and description of the listing call.
 */
using System.Collections.Generic;

namespace FrameworkBO.Util.DirectMail.Nitor
{
    public class ResponseMessageList
    {
        public string description { get; set; }
        public List<ResponseMessages> messages { get; set; }
        public string state { get; set; }
        public int totalMessages { get; set; }

    }
}
