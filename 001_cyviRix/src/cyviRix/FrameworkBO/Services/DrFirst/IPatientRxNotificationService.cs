/*
 * Handles patient prescription notifications by SMS: checking phone capability, deciding whether
 * notification is active, picking the default SMS number, validating that number, building the
 * request XML, and handling the responses. The active check and the default-number lookup each
 * accept a single medication, a list of them, or a patient with a provider. Consent results are
 * cached, so ClearPatientConsentObtainedCache must run before changed consent can take effect.
 */
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace cyviRix.FrameworkBO.Services.DrFirst {
	public interface IPatientRxNotificationService {
		/// <summary>
		/// The client utility can be set, which lets callers swap in another client.
		/// </summary>
		INorsaviaClientUtil NorsaviaClientUtil { get; set; }
		/// <summary>
		/// Returns a list of strings built from the input phone numbers, one collection in and one
		/// out.
		/// </summary>
		List<string> CheckSMSCapabilities(PRMServerContext prmServerContext, List<string> phoneNumbers);
		bool PatientRxNotificationIsActive(RelVisitMedication rvm);
		bool PatientRxNotificationIsActive(List<RelVisitMedication> rvmList);
		bool PatientRxNotificationIsActive(ObjectContext objectContext, Guid patientUid, Guid providerUid);
		void ClearPatientConsentObtainedCache();		
		string GetDefaultSMSPhoneNumber(PRMServerContext serverContext, RelVisitMedication rvm);
		string GetDefaultSMSPhoneNumber(PRMServerContext serverContext, List<RelVisitMedication> rvmList);
		string GetDefaultSMSPhoneNumber(PRMServerContext serverContext, Patient patient, Guid providerUid);
		bool ValidatePatientSMSPhoneNumber(Patient patient, string patientRxNotificationPhoneNumber);
		/// <summary>
		/// Each Process…Response handles the response stored under transmissionDataUid for one
		/// request type and returns a success flag.
		/// </summary>
		bool ProcessNewRxResponse(IDBContext dbContext, Guid transmissionDataUid);
		bool ProcessRxRenewalResponse(IDBContext dbContext, Guid transmissionDataUid);
		bool ProcessChangeRxResponse(IDBContext dbContext, Guid transmissionDataUid);
		XDocument GeneratePatientRxNotificationRequest(RelVisitMedication rvm);
	}
}
