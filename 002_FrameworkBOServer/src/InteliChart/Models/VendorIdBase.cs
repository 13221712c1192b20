/*
 * Base for the Save payloads: each carries a VendorId holding an encrypted value string.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class VendorIdBase : PayloadMessageBase
    {
        /// <summary>
        /// Initialized, so VendorId is non-null by default; EncryptedValue stays null until set.
        /// </summary>
        public VendorIdDefinition VendorId { get; set; } = new VendorIdDefinition();
        public class VendorIdDefinition
        {
            public string EncryptedValue { get; set; }
        }
    }
}
