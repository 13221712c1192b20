/*
 * One patient problem entry of the open-UI request; the service sets only Code and ClinicalStatus.
 */
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.Services.Persivia
{
	public class PersiviaCareTrakOpenUiRequestProblem
	{
		public string Code { get; set; }
		public string System { get; set; }
		public string Display { get; set; }
		public string Lowtime { get; set; }
		public string Hightime { get; set; }
		public string ClinicalStatus { get; set; }
	}
}
