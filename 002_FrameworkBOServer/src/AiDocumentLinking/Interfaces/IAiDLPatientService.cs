using FrameworkBO.Server.AiDocumentLinking.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Patient = cyviRix.Prm.BusinessObject.Patient;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces
{
	/// <summary>
	/// This service will query for the patient based on the Aidl Documents metadata (First and Last name, Date of Birth, MRN).
	/// </summary>
	public interface IAiDlPatientService
	{
		(Patient PatientObject, string NotFoundReason) GetPatientByMatchingValues(ObjectContext objectContext, AidlDocumentContext documentContext);
	}
}
