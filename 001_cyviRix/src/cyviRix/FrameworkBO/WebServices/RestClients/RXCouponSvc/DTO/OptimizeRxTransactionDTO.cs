using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RXCouponSvc.DTO
{
    /// <summary>
    /// Coupon transaction reference without a program id.
    /// </summary>
    public class OptimizeRxTransactionDTO
    {
        [JsonProperty(PropertyName = "transactionID")]
        public string transactionID { get; set; }

        [JsonProperty(PropertyName = "mode")]
        public string mode { get; set; }
    }

}
