/*
 * Holds SureScripts connection settings: an enabled flag plus environment, URL, credentials and
 * service name as strings.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.SureScripts
{
	public class SureScriptsConnectionSettings 
	{
		public bool Enabled { get; set; }
		public string Environment { get; set; }
		public string Url { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		public string Service { get; set; }
	}
}
