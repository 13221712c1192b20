using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Contract for sending mail through a server given by url, port and credentials.
    /// </summary>
    public interface IMailMessageHandler
    {
        /// <summary>
        /// Attachments are keyed by name and hold raw bytes. isTest defaults to false.
        /// </summary>
        void Send(List<string> to, string from, string subject, string body, Dictionary<string, Byte[]> attachments, string url, 
            string username, string password, int port, bool isTest = false);
    }
}
