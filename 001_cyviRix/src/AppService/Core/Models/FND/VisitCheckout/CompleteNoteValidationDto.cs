/*
 * One note-completion problem: a FixItTypes category and its message.
 */
namespace AppService.Core.Models.FND.VisitCheckout
{
    public class CompleteNoteValidationDto
    {
        public string FixItErrorMsg { get; set; }
        public FixItTypes FixItType { get; set; }
    }
}
