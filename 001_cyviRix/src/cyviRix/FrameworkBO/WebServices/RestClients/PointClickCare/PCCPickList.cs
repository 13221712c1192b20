/*
 * Json.NET shapes for a pick list of document categories, each with a numeric id, a description
 * and a custom flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.PointClickCare
{
    public class PCCPickList
    {
		[JsonProperty("documentCategories")]
		public List<PCCDocumentCategoryDto> documentCategories { get; set; }
	}
	public class PCCDocumentCategoryDto
	{
		[JsonProperty("description")]
		public string description { get; set; }

		[JsonProperty("id")]
		public int id { get; set; }

		[JsonProperty("isCustom")]
		public bool isCustom { get; set; }
	}
}
