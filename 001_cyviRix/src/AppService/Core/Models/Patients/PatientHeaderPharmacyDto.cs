/*
 * Describes one pharmacy with string address, name, phone and zip fields and a mail-order flag.
 */
namespace AppService.Core.Models.Patients
{
    public class PatientHeaderPharmacyDto
    {
        public string Address { get; set; }
        public bool MailOrderEnabled { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public string ZipCode { get; set; }
    }
}
