namespace AppService.Core.Models.InteliChart
{
    /// <summary>
    /// A portal callback event: the vendor id the portal sends back (encrypted) to prove the call
    /// is for this practice.
    /// </summary>
    public class IcCallbackEventRequestDto
    {
        public IcCallbackEventRequestDto()
        {
        }

        public IcCallbackEventRequestDto(string encryptedVendorId)
        {
            VendorId = new VendorIdDefinition { EncryptedValue = encryptedVendorId };
        }

        public VendorIdDefinition VendorId { get; set; }

        public class VendorIdDefinition
        {
            public string EncryptedValue { get; set; }
        }
    }
}
