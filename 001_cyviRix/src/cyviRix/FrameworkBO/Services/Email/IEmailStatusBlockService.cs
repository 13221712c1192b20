using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Email
{
    /// <summary>
    /// Service for sending notifications for containing logic about blocking email addresses.
    /// </summary>
    public interface IEmailStatusBlockService
    {
        /// <summary>
        /// Read object will return a description off all blocking om a specific email address.
        /// 
        /// Blocking is a message from email provider that fails to send email to that address.
        /// 
        /// If there haven't been any such events object will return with an empty blocking state.
        /// </summary>
        EmailBlockStatus ReadBlockStatus(string emailAddress);

        /// <summary>
        /// Returns a full dictionary of all block status that have been registered locally.
        /// </summary>
        /// <returns></returns>
        Dictionary<string, EmailBlockStatus> ReadBlockStatusAll();
    }
}
