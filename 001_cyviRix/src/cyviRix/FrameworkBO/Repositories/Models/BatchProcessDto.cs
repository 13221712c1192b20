/*
 * Holds a batch process record: its key, type key, name, error text, intermediate and summary XML,
 * and a Parameters string, all freely settable.
 */
using System;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class BatchProcessDto
    {
        public Guid BatchProcessUid { get; set; }
        public Guid BatchProcessTypeUid { get; set; }
        public string Name { get; set; }
        public string Error { get; set; }
        public string IntermediateXml { get; set; }
        public string SummaryXml { get; set; }
        public string Parameters { get; set; }
    }
}
