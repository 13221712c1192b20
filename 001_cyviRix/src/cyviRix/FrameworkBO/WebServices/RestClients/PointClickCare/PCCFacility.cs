/*
 * Json.NET shape that holds a single pickList object, bound by its JSON name.
 */
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.PointClickCare
{
    public class PCCFacility
    {
		[JsonProperty("pickList")]
		public PCCPickList pickList { get; set; }
	}
}
