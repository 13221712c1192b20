using FrameworkBO.Server.AiDocumentLinking.Models;
using System.Collections.Generic;

namespace FrameworkBO.Server.AiDocumentLinking.Services
{
    /// <summary>
    /// Keeps a count of errors for each message error type. The counts are held in a plain
    /// dictionary with no locking.
    /// </summary>
    public class Kno2MessageErrorTracker
    {
        private readonly Dictionary<Kno2MessageErrorEnum, int> errorCounts = new Dictionary<Kno2MessageErrorEnum, int>();

        public Kno2MessageErrorTracker() 
        {
            // Initialize all enum values with zero counts
            foreach (Kno2MessageErrorEnum error in System.Enum.GetValues(typeof(Kno2MessageErrorEnum)))
            {
                // Every defined error starts at zero, so lookups for defined values always find an
                // entry.
                errorCounts[error] = 0;
            }
        }

        /// <summary>
        /// Increments the count for a specific message error.
        /// </summary>
        /// <param name="messageError">The error enum to increment.</param>
        public void IncrementErrorCount(Kno2MessageErrorEnum messageError)
        {
        var eo = messageError;
        // Values outside the enum are counted as UnknownError, so casting an arbitrary integer
        // still lands in a defined bucket.
        if (!System.Enum.IsDefined(typeof(Kno2MessageErrorEnum), eo))
            eo = Kno2MessageErrorEnum.UnknownError;
        if (errorCounts.ContainsKey(eo))
            ++errorCounts[eo];
        else
            errorCounts[eo] = 1;
        }

        /// <summary>
        /// Gets the current count for a specific message error.
        /// </summary>
        /// <param name="messageError">The error enum to get the count for.</param>
        /// <returns>The current count of the specified error.</returns>
        public int GetErrorCount(Kno2MessageErrorEnum messageError)
        {
            // Undefined values report 0 here, even though incrementing them raised the
            // UnknownError count.
            return errorCounts.TryGetValue(messageError, out int count) ? count : 0;
        }
    }
}
