using Newtonsoft.Json;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RXCouponSvc.DTO
{
    /// <summary>
    /// One coupon service reply; payload is carried as a raw string.
    /// </summary>
    public class RXCoupon
    {
        [JsonProperty(PropertyName = "service")]
		public string service { get; set; }

        [JsonProperty(PropertyName = "status")]
		public string status { get; set; }

        [JsonProperty(PropertyName = "offer")]
		public string offer { get; set; }

        [JsonProperty(PropertyName = "payload")]
		public string payload { get; set; }
	}

    /// <summary>
    /// Wrapper whose JSON key RXCoupon holds the list.
    /// </summary>
    public class RootObject
    {
		[JsonProperty(PropertyName = "RXCoupon")]
		public List<RXCoupon> RXCoupon { get; set; }
	}
}
