/*
 * Collects one summary per patient, keyed by patient Guid. The property has no setter, but entries
 * can still be added to the dictionary.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.SendDocuments.Models
{
    public class SendDocumentPatientSummaries
    {
        public Dictionary<Guid, SendDocumentPatientSummary> Summaries { get; }

        public SendDocumentPatientSummaries()
        {
            this.Summaries = new Dictionary<Guid, SendDocumentPatientSummary>();
        }
    }
}
