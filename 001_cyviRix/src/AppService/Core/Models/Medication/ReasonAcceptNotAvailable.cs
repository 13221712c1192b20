namespace AppService.Core.Models.Medication
{
    public enum ReasonAcceptNotAvailable
    {
    }
}
