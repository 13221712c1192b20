/*
 * Practice address parts as strings, plus a FormattedAddress that is already composed. Nothing
 * here derives one from the others, so both must be set together.
 */
namespace AppService.Core.Models.Settings
{
    public class PracticeAddressDto
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string FormattedAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string PracticeName { get; set; }
        public string PracticeSettingsId { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
    }
}
