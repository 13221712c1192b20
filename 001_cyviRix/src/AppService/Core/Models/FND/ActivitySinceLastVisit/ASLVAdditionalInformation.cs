namespace AppService.Core.Models.FND.ActivitySinceLastVisit
{
    public class ASLVAdditionalInformation
    {
        public object NotesHTML { get; set; }
    }
}
