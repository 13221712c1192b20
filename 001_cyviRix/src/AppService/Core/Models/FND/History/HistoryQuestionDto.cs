/*
 * A history question with its answer list, one composite answer name, free notes, and whether
 * several answers may be chosen at once.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FND.History
{
    public class HistoryQuestionDto
    {
        public List<HistoryAnswer> Answers { get; set; }
        public string CompositeAnswerName { get; set; }
        public bool IsMultiSelect { get; set; }
        public string Notes { get; set; }
        public Guid QuestionId { get; set; }
        public string QuestionName { get; set; }
    }
}
