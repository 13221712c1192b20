/*
 * Flat record of a card account holder: card and payment identifiers, masked account, expiry,
 * name, contact and address fields, MerchID and creation time. Both full-detail responses embed it
 * as AccountHolder.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class AccountHolderDetailResponseType
    {
        public string CardNameDralano { get; set; }
        public string PaymentTypeUid { get; set; }
        public int AccountNum { get; set; }
        public string AcctMask { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string CardType { get; set; }
        public string City { get; set; }
        public string Company { get; set; }
        public DateTime CreatedOn { get; set; }
        public string Email { get; set; }
        public DateTime ExpDate { get; set; }
        public string FirstName { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// LastChanged is a string while CreatedOn is a DateTime, so it is not parsed as a date
        /// here.
        /// </summary>
        public string LastChanged { get; set; }
        public string LastName { get; set; }
        public int MerchID { get; set; }
        public string Phone { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
    }
}
