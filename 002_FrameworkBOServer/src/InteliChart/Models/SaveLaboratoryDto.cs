/*
 * Laboratory payload with its OID, name and business address.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveLaboratoryDto : VendorIdBase
    {
        public string VendorLaboratoryId;
        public bool? IsDeleted; // nullable
        public string LaboratoryOid;
        public string LaboratoryName;
        /// <summary>
        /// Not initialized, unlike the address on SavePracticeDto, so it may be null.
        /// </summary>
        public AddressDefinitionDto BusinessAddress;
        public string VendorModifyDate;
    }
}
