/*
 * View state of a statement batch: its name, detail rows, and flags for generation and completion,
 * staging, and which buttons and selectors to show.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.BatchProcess
{
    public class ViewBatchProcessStatementsDto
    {
        public string BatchProcessName { get; set; }
        public IEnumerable<ViewBatchProcessDetailStatementsDto> Details { get; set; }
        public bool GenerationComplete { get; set; }
        public bool ShowAcceptBatch { get; set; }
        public bool ShowButtonPrint { get; set; }
        public bool ShowButtonSubmit { get; set; }
        public bool ShowFinancialCenterSelectable { get; set; }
        public bool Staging { get; set; }
        public bool StatementBatchCompleted { get; set; }
    }
}
