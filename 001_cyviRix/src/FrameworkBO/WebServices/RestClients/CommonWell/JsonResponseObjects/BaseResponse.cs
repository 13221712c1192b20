/*
 * A generic reply envelope with links, a message and an _embedded payload whose shape comes from
 * the type argument T.
 */
using FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects;

namespace FrameworkBO.WebServices.RestClients.CommonWell.JsonResponseObjects
{
	public class BaseResponse<T>
	{
		public Links _links { get; set; }
		public string message { get; set; }
		public T _embedded { get; set; }
    }
}
