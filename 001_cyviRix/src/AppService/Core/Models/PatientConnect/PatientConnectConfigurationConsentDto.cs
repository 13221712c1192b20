/*
 * Default and custom consent text, the same as in the client consent record.
 */
namespace AppService.Core.Models.PatientConnect
{
    public class PatientConnectConfigurationConsentDto
    {
        public string CustomConsentText { get; set; }
        public string DefaultConsentText { get; set; }
    }
}
