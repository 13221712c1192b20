/*
 * One linear patient history entry: its id, the question with its answers, and strike-out and
 * deletability flags.
 */
using System;

namespace AppService.Core.Models.FND.History
{
    public class HistoryDetailsLinearDto
    {
        public bool CanDeleteFromHistory { get; set; }
        public bool IsStrikeOut { get; set; }
        public Guid PatientHistoryId { get; set; }
        public HistoryQuestionDto Question { get; set; }
    }
}
