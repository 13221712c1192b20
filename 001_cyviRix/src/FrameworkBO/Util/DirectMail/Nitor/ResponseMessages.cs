/*
 * Holds the header of one message. Every value, dates and size included, is kept as a string;
 * senders are a list but recipients are one string.
 */
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Util.DirectMail.Nitor
{
    public class ResponseMessages
    {
        public string date { get; set; }
        public List<string> from { get; set; }
        public string messageID { get; set; }
        public string receivedDate { get; set; }
        public string sentDate { get; set; }
        public string size { get; set; }
        public string subject { get; set; }
        public string to { get; set; }
        public string uid { get; set; }
    }
}
