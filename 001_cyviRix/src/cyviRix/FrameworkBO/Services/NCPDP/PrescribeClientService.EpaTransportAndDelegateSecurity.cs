/*
 * Queues an electronic prior authorization (ePA) request for a visit medication. SendePATransport
 * first calls ValidateePATransport. If validation passes, it creates an outbound transmission
 * record keyed to the medication, marks the medication as queued and gives its eRx request a new
 * PA reference ID. If validation fails, it joins the warnings into an error status on the
 * medication. Validation gathers warnings instead of stopping at the first one, and adds further
 * warnings from _prescribeService.EPAWarnings. A nested delegate security class answers provider
 * permission checks, allowing prescriptions and orders for any non-null provider.
 */
using cyviRix.FrameworkBO.Interfaces;
using Neo.Core;
using Neo.Framework;
using PDFiumSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
	public partial class PrescribeClientService : IPrescribeClientService
	{
		public TransmissionOutbound SendePATransport(
			RelVisitMedication rvm, Guid currentUserGuid, out List<string> Warnings)
		{
			Warnings = new List<string>();

			// Only a medication still in Initial ePA status is sent; in any other status the
			// method returns null with no warnings and leaves the medication unchanged, so a
			// repeated call after queuing does nothing.
			if (rvm.ePAStatus != RelVisitMedication.ePAStatuss.Initial)
			{
				return null;
			}

			TransmissionOutbound PAOut = null;
			// The validator assigns a new Warnings list, replacing the one created above, so the
			// caller receives its warnings.
			if (ValidateePATransport(rvm, currentUserGuid, out Warnings))
			{
				PAOut = new TransmissionOutboundFactory(rvm.Context).CreateObject();
				PAOut.TransmissionType = "ePATransport";
				PAOut.Description = "ePA Initiation Request";
				PAOut.ForeignObjectUid = rvm.RelVisitMedicationUid;
				PAOut.TransmissionControlXML = "<RelVisitMedicationUid>" + rvm.RelVisitMedicationUid.ToString() + "</RelVisitMedicationUid>";

				rvm.ePAResults = null;

				// The message ID is the new transmission's Uid in "N" format (32 hex digits, no
				// hyphens), which ties the medication to its outbound record.
				rvm.ePAMessageID = PAOut.TransmissionOutboundUid.ToString("N");
				rvm.ePAStatus = RelVisitMedication.ePAStatuss.Queued;
				rvm.SetStatus(RelVisitMedication.Statuss.ePARequestQueued, "ePA Request Queued");

				// A new PA reference ID is generated on each successful send, and SetChanged flags
				// the eRx request as modified.
				rvm.eRxRequest.PAReferenceID = System.Guid.NewGuid().ToString("N");
				rvm.eRxRequest.SetChanged(true);
			}
			else
			{
				StringBuilder sb = new StringBuilder();
				// For example, warnings "A." and "B." give the status text "ePA Request Error: A.
				// B. ", with a trailing space.
				foreach(string w in Warnings)
				{
					sb.Append(w + " ");
				}

				rvm.ePAStatus = RelVisitMedication.ePAStatuss.Error;
				rvm.SetStatus(RelVisitMedication.Statuss.ePARequestError, "ePA Request Error: " + sb.ToString());
			}

			return PAOut;
		}

		public bool ValidateePATransport(RelVisitMedication rvm, Guid currentUserGuid, out List<string> Warnings)
		{
			Warnings = new List<string>();

			/// Validate that the medication passed is set up for RxPA
			if (rvm == null || rvm.VisitUid == Guid.Empty || rvm.Visit.PatientUid == Guid.Empty
				 || rvm.MedicationSIGUid == Guid.Empty)
			{
				// This is the only check that returns early, because the checks that follow go
				// through Visit and MedicationSIG; the later checks add warnings and continue.
				Warnings.Add("Medication not set up for ePA.");
				return false;
			}

			if (!rvm.Visit.Patient.eRXHPatientConsent)
			{
				Warnings.Add("Patient consent is not set.");
			}

			/// Validate the patient has a patient eligibility that can send PA
			if (rvm.MedicationSIG.PatienteRxEligibilityUid == Guid.Empty)
			{
				Warnings.Add("Patient does not have Rx Benefits coverage.");
			}
			else
			{
				// The payer fields are checked only when an eligibility record is linked.
				if (String.IsNullOrEmpty(rvm.MedicationSIG.PatienteRxEligibility.PayorID))
				{
					Warnings.Add("Missing patient eligibility payer ID.");
				}

				if (String.IsNullOrEmpty(rvm.MedicationSIG.PatienteRxEligibility.InterchangeControlNumber))
				{
					Warnings.Add("Missing required field \"Interchange Control Number\".");
				}

				if (String.IsNullOrEmpty(rvm.MedicationSIG.PatienteRxEligibility.SubscriberID))
				{
					Warnings.Add("Missing required field \"Subscriber ID\" (PBMMemberID).");
				}
			}

			/// Extended validation of the transaction
			Warnings.AddRange(_prescribeService.EPAWarnings(rvm, currentUserGuid));

			// The medication is valid only when no check added a warning, including the extended
			// checks.
			return Warnings.Count <= 0;
		}

		public class RxDelegateSecurityService : IDelegateSecurityService
		{
			public bool CanCreatePrescriptionAsEmrProvider(Provider provider)
			{
				return (null != provider);
			}

			public bool CanCreateOrderAsEmrProvider(Provider provider)
			{
				return (null != provider);
			}

			public bool CanCompleteNoteAsEmrProvider(ObjectContext context, Guid providerUid)
			{
				throw new NotImplementedException();
			}

			public bool CanSendOrderAsEmrProvider(ObjectContext context, Guid providerUid)
			{
				throw new NotImplementedException();
			}

			public bool IsEmrProvider(Provider provider)
			{
				throw new NotImplementedException();
			}

			public bool IsEmrProviderLicense(ProviderBase.ProviderLicenses providerLicense)
			{
				throw new NotImplementedException();
			}

			public bool HasRxDiscontinueRights()
			{
				// Discontinue rights are denied unconditionally.
				return false;
			}
		}
	}
}
