namespace AppService.Core.Models.FND.VisitCheckout
{
    public class CompleteNoteValidationDto
    {
        public string FixItErrorMsg { get; set; }
        public string FixItType { get; set; }
    }
}
