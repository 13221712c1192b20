/*
 * Holds a person record: links, an enrolled value kept as a string, an enrollment summary, details
 * and a lola string.
 */
using FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects;

namespace FrameworkBO.WebServices.RestClients.CommonWell.JsonPatientResponseObjects
{
	public class PersonResponse
	{
		public Links _links { get; set; }
		public string enrolled { get; set; }
		public EnrollmentSummary enrollmentSummary { get; set; }
		public Details details { get; set; }
		public string lola { get; set; }
    }
}
