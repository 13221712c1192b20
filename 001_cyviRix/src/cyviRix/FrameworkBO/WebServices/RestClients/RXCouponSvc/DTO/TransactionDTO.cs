/*
 * Carries a transaction ID and a mode, both as plain strings.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.RXCouponSvc.DTO
{
    public class TransactionDTO
    {
        public string transactionID { get; set; }
        public string mode { get; set; }
    }
}
