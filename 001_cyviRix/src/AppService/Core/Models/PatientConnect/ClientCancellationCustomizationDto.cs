/*
 * Primary and custom versions of the cancellation alert text and the landing screen text.
 */
namespace AppService.Core.Models.PatientConnect
{
    public class ClientCancellationCustomizationDto
    {
        public string CustomAlertText { get; set; }
        public string CustomLandingScreenText { get; set; }
        public string PrimaryAlertText { get; set; }
        public string PrimaryLandingScreenText { get; set; }
    }
}
