/*
 * Practice payload whose business address starts as an empty object rather than null.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SavePracticeDto : VendorIdBase
    {
        public bool IsDeleted { get; set; }
        public string Name { get; set; }
        public AddressDefinitionDto BusinessAddress { get; set; } = new AddressDefinitionDto();
        public string VendorModifyDate { get; set; }
        public string VendorPracticeId { get; set; }
    }
}
