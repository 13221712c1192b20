/*
 * One history answer: its id and its display name.
 */
using System;

namespace AppService.Core.Models.FND.History
{
    public class HistoryAnswer
    {
        public Guid AnswerId { get; set; }
        public string AnswerName { get; set; }
    }
}
