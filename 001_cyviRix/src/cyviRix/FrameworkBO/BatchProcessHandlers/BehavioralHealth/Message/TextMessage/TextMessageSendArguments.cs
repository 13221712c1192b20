/*
 * Holds one patient's text message, destination numbers and sending flags. The number list starts
 * empty, so a sender can loop over it even if no number is ever added.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message.TextMessage
{
    public class TextMessageSendArguments
    {
        public TextMessageSendArguments()
        {
            DestinationPhoneNumbers = new List<string>();
        }

        public List<string> DestinationPhoneNumbers { get; set; }
        public string Message { get; set; }
        public string FullName { get; set; }
        public bool IsTextMessageSendingEnabled { get; set; }
        public bool ReturnTextMessageSendFailTestingOnly { get; set; }
    }
}
