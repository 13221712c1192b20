/*
 * Carries the open-UI fields the service fills in and the AutoMapper profiles copy into the CDSM
 * and JSON request types.
 */
using System.Collections.Generic;
using AutoMapper;

namespace cyviRix.FrameworkBO.Services.Persivia
{
	public class PersiviaCareTrakOpenUiRequest
	{
		public string CustomerUuId { get; set; }
		public string SessionUuId { get; set; }
		public string ProviderNPI { get; set; }
		public string ProviderFirstname { get; set; }
		public string ProviderLastname { get; set; }
		public string PatientFirstname { get; set; }
		public string PatientLastname { get; set; }
		public string PatientDob { get; set; }
		public string PatientMrn { get; set; }
		public string PatientGender { get; set; }
		public string Cpt { get; set; }
		public string Icd10 { get; set; }
		/// <summary>
		/// Starts as an empty list so problems can be added without a null check.
		/// </summary>
		public List< PersiviaCareTrakOpenUiRequestProblem> problems { get; set; }= new ();



	}
}
