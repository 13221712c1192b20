/*
 * Holds a success flag together with a sequence of Message models.
 */
using System.Collections.Generic;

namespace FrameworkBO.Server.Email.Models
{
    public class MessagesResponse
    {
        public bool Success { get; set; }
        public IEnumerable<Message> Messages { get; set; }
    }
}
