/*
 * Reads all email block statuses as a dictionary keyed by string.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Email
{
    public interface IEmailSuppressionService
    {
        Dictionary<string, EmailBlockStatus> ReadBlockStatusAll();
    }
}
