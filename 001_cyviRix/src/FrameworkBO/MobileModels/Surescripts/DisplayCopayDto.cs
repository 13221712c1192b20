/*
 * One display copay line: label, full and elided value text, and pharmacy id.
 */
namespace AppService.Core.Models.Surescripts
{
    public class DisplayCopayDto
    {
        public string CopayLabel { get; set; }

        public string CopayElidedValue { get; set; }

        public string CopayValue { get; set; }

        public string PharmacyID { get; set; }
    }
}
