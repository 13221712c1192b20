/*
 * Location payload. The address starts as an empty object, so it is never null by default.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveLocationDto : VendorIdBase
    {
        /// <summary>
        /// Plain bool, so it is false unless set.
        /// </summary>
        public bool IsDeleted { get; set; }
        public string VendorLocationId { get; set; }
        public string LocationName { get; set; }
        public AddressDefinitionDto Address { get; set; } = new AddressDefinitionDto();
        public string VendorModifyDate { get; set; }
        public string VendorPracticeId { get; set; }
        public string VendorModifyUserId { get; set; }
    }
}
