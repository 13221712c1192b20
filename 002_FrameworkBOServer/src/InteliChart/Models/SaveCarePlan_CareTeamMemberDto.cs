/*
 * Describes one care team member with a vendor user id, business address, name parts, NPI,
 * location and an optional performer function code.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveCarePlan_CareTeamMemberDto
    {
        public string VendorUserId { get; set; }
        /// <summary>
        /// A public field, not a property, that gets a new address at creation, so a fresh object
        /// never holds null here.
        /// </summary>
        public AddressDefinitionDto BusinessAddress = new AddressDefinitionDto();
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string Suffix { get; set; }
        public string Postfix { get; set; }
        public string Description { get; set; }
        public string NPI { get; set; }
        public string LocationName { get; set; }
        public CdaPerformerFunctionCodesType? CdaPerformerFunctionCodesType { get; set; }
    }
}
