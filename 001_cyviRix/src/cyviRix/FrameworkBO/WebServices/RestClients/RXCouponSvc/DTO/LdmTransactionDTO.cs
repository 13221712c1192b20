using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RXCouponSvc.DTO
{
    /// <summary>
    /// Coupon transaction reference with a program id.
    /// </summary>
    public class LdmTransactionDTO
    {
        [JsonProperty(PropertyName = "transactionID")]
        public string transactionID { get; set; }

        [JsonProperty(PropertyName = "mode")]
        public string mode { get; set; }

        [JsonProperty(PropertyName = "programID")]
        public string programID { get; set; }
    }
}
