using System.Collections.Generic;
using cyviRix.Framework;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    /// <summary>
    /// Reads email addresses blocked from sending.
    /// </summary>
    public interface IEmailStatusBlockRepository
    {
        /// <summary>
        /// Checks for the most recent block token corresponding to an email address.
        /// </summary>
        /// <returns>A string variable corresponding to the sendgrid event type (e.g. block, bounce, spamreport),, null if no block is found</returns>
        string ReadBlockToken(string emailAddress);

        /// <summary>
        /// Returns list of all <code>EmailStatusBlock.EmailAddress</code>.
        /// </summary>
        /// <returns>List of Email Address</returns>
        List<string> ReadEmailListAll();
    }
}
