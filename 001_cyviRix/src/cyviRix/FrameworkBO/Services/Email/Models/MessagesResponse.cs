/*
 * A result flag plus a sequence of Message objects, which carry no members.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Email.Models
{
    public class MessagesResponse
    {
        public bool Success { get; set; }

        public IEnumerable<Message> Messages { get; set; }
    }

    public class Message
    {
    }
}
