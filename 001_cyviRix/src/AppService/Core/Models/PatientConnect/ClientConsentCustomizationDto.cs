/*
 * Default and custom consent text, held as two plain strings.
 */
namespace AppService.Core.Models.PatientConnect
{
    public class ClientConsentCustomizationDto
    {
        public string CustomConsentText { get; set; }
        public string DefaultConsentText { get; set; }
    }
}
