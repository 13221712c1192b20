/*
 * Describes a corporation: name, external id, one address, two emails, four phones, primary and
 * secondary contacts and notes, with inactive and user-defined flags. It is nested in responsible
 * parties, employers, carriers and medical services providers.
 */
namespace AppService.Core.Models.FindControl
{
    public class FcCorporationDto
    {
        public FcAddressDto Address { get; set; }
        public string Email1 { get; set; }
        public string Email2 { get; set; }
        public string ExternalID { get; set; }
        public string Id { get; set; }
        public bool Inactive { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public FcPhoneDto Phone1 { get; set; }
        public FcPhoneDto Phone2 { get; set; }
        public FcPhoneDto Phone3 { get; set; }
        public FcPhoneDto Phone4 { get; set; }
        public string PrimaryContact { get; set; }
        public string SecondaryContact { get; set; }
        public bool UserDefined { get; set; }
    }
}
