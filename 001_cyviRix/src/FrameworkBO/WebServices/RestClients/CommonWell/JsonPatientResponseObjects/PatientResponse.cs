/*
 * Holds patient-related replies. A create-patient reply pairs an array of patient entries, each
 * with links and a patient record, with a status that has a message and an int code. The patient
 * record holds identifiers, addresses, names, telecoms and demographic strings. Provider is a
 * small reference with type, reference and display.
 */
using FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects;

namespace FrameworkBO.WebServices.RestClients.CommonWell.JsonPatientResponseObjects
{
    public class Provider
    {
        public string type { get; set; }
        public string reference { get; set; }
        public string display { get; set; }
    }

	public class CommonWellPatientCreateResponse
	{
		public PatientCommonWell[] Patients { get; set; }
		public ResponseStatus status { get; set; }
	}

	public class PatientCommonWell
	{
        public Links Links { get; set; }
        public PatientResponse Patient { get; set; }
	}

    public class ResponseStatus
    {
        public string message { get; set; }
        public int code { get; set; }
    }

	/// <summary>
	/// Patient reply; managingOrganization uses the type from the cyviRix-qualified namespace, not
	/// the local one.
	/// </summary>
	public class PatientResponse
	{
		public Links _links { get; set; }
		public Identifier[] identifier { get; set; }
		public Address[] address { get; set; }
		/// <summary>
		/// Kept as a string, so no date parsing or format check happens here.
		/// </summary>
		public string birthDate { get; set; }
		public string gender { get; set; }
		public Name[] name { get; set; }
		public Telecom[] telecom { get; set; }
		/// <summary>
		/// A non-nullable bool, so an unset value reads as false, not as unknown.
		/// </summary>
		public bool active { get; set; }
		public cyviRix.FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects.ManagingOrganization managingOrganization { get; set; }
		public Provider provider { get; set; }
		public Details details { get; set; }
	}
}
