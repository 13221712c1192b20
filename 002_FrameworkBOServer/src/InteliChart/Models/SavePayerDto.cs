/*
 * Payer payload with the address as flat fields.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SavePayerDto : VendorIdBase
    {
        public string VendorPayerId;
        public string Name;
        public string AddressLine1;
        public string AddressLine2;
        public string City;
        public string StateProvince;
        public string PostalCode;
        public string Phone;
        public string Fax;
        public string VendorModifyUserId;
        public string VendorModifyDate;
        /// <summary>
        /// Separate from the inherited VendorId property; the two members differ only in letter
        /// case.
        /// </summary>
        public string VendorID;
    }
}
