/*
 * Two practice prescription switches: fax controlled substances and print sample prescriptions.
 */
namespace AppService.Core.Models.Settings
{
    public class PracticePrescriptionSettingsDto
    {
        public bool FaxControlledSubstances { get; set; }
        public bool PrintSampleRx { get; set; }
    }
}
