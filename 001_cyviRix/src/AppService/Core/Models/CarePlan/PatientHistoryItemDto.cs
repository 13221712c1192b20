/*
 * One answered history question: group name, question and answer text, optional active date, and
 * the detail Guid.
 */
using System;

namespace AppService.Core.Models.CarePlan
{
    public class PatientHistoryItemDto
    {
        public DateTime? ActiveDate { get; set; }
        public string AnswerValue { get; set; }
        public string HistoryGroupName { get; set; }
        public Guid PatientHistoryDetailId { get; set; }
        public string QuestionValue { get; set; }
    }
}
