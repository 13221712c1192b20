/*
 * End customer record with ClientRefID, company, contact and address fields, Service text, MerchID
 * and creation time. Both full-detail responses embed it as EndCustomer.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class CustomerDetailResponseType
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string ClientRefID { get; set; }
        public string Company { get; set; }
        public DateTime CreatedOn { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// LastChanged is a string, as in AccountHolderDetailResponseType.
        /// </summary>
        public string LastChanged { get; set; }
        public string LastName { get; set; }
        public int MerchID { get; set; }
        public string Phone { get; set; }
        public string Service { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
    }
}
