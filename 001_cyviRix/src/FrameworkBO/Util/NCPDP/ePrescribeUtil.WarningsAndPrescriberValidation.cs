/*
 * Builds the list of readable problems that stop one visit medication from being sent
 * electronically to a pharmacy; an empty list means nothing blocks it. ePrescribeWarnings first
 * skips medications that are not candidates and returns an empty list for them. It then runs the
 * pharmacy check and stops there if that check reports anything. Otherwise it gathers prescriber,
 * supervisor, drug, license and, for new prescriptions, directory-entry and patient messages.
 * ValidatePVD_PC checks the prescriber's directory entry for required fields and length limits,
 * uses LunhCheckDigits to verify the NPI check digit, and may overwrite the entry's clinic name in
 * place.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Neo;
using Neo.Framework;

using cyviRix;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json;
using System.Net;
using AutoMapper;
using ApplicationServer.Interfaces;
using System.ServiceModel;
using System.Net.Http;
using System.Net.Http.Headers;
using eTPKCS11DotNet;
using AppService.Frameworks.Core;
using StructureMap;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.Web.Services.Description;
using System.Net.Mail;

namespace FrameworkBO.Util.NCPDP
{
	public partial class ePrescribeUtil
	{
		/// <summary>
		/// Returns an empty list both for valid prescriptions and for ones that are not candidates,
		/// so the caller cannot tell the two apart. The license flags are passed in rather than
		/// looked up here.
		/// </summary>
		public static List<string> ePrescribeWarnings(RelVisitMedication rvm, bool isRefillAccept, Guid currentUserGuid, bool eRxLicensePractice, bool eRxLicenseProvider)
		{
			// The message type is only NewRx or RefillRx here; ValidatePVD_PC later uses it to
			// choose which enabled flag on the provider entry to check.
			ePrescribeType ePrescribeType = isRefillAccept ? ePrescribeUtil.ePrescribeType.RefillRx : ePrescribeUtil.ePrescribeType.NewRx;

			//do not need to validate already sent prescriptions
			if(rvm.Prescribed) return new List<string>();
			// A sent status counts as already sent even when Prescribed is false.
			if(rvm.eRxStatusUid == SystemGuid.eRxSentSuccessfulStatusUid) return new List<string>();

			//make sure the object is valid!
			if(rvm.MedicationSIGUid == Guid.Empty) return new List<string>();

			//cannot ePrescribe vitamin
			if(rvm.MedicationSIG.IsSampleGiven) return new List<string>();

			//cannot ePrescribe user defined drug/multipack/has no sig
			if(rvm.MedicationSIG.SIGDetailMedicationSIG.Count <= 0) return new List<string>(); //SIG no details
			// More than one SIG detail is a multipack, and zero details means no usable SIG, so
			// only exactly one detail continues. That makes the [0] index on the next line safe.
			if(rvm.MedicationSIG.SIGDetailMedicationSIG.Count > 1) return new List<string>(); //multipack
			// Index 0 is the only detail, because the two checks above leave exactly one.
			if(rvm.MedicationSIG.SIGDetailMedicationSIG[0].IsUserDefinedDrug) return new List<string>(); //user defined drug

			//verify sig is valid
			if(rvm.MedicationSIG.PharmacyUid == Guid.Empty) return new List<string>();

			//verify receiver
			if(rvm.MedicationSIG.Pharmacy.MasterPharmacyUid != Guid.Empty && rvm.MedicationSIG.Pharmacy.MasterPharmacy.PharmacyClearinghouseUid != SystemGuid.PharmacyClearinghouseSureScriptsUid) return new List<string>();
			// This is reached only when the clearinghouse is Surescripts or no master pharmacy is
			// linked, because the line above has already returned for any other clearinghouse. An
			// inactive Surescripts clearinghouse also makes the medication a non-candidate.
			if(rvm.MedicationSIG.Pharmacy.MasterPharmacyUid != Guid.Empty && rvm.MedicationSIG.Pharmacy.MasterPharmacy.PharmacyClearinghouse.Inactive) return new List<string>();

			// Up to here every exit is silent; from here on, problems are reported to the caller.
			List<string> messages = new List<string>();

			// The pharmacy passed here is rvm.Pharmacy, while the receiver checks above read
			// rvm.MedicationSIG.Pharmacy.
			messages.AddRange(ValidatePVD_P2(ePrescribeType, rvm.Pharmacy, rvm.MedicationSIG.IsControlledDrug));
			// Pharmacy problems short-circuit everything else, so a bad pharmacy hides prescriber
			// and license messages until it is corrected.
			if(messages.Count > 0) return messages;

			// A prescriber entry that is not found comes back as null and is reported by
			// ValidatePVD_PC as "Provider is not valid" rather than throwing here.
			ProviderDirectory presPD = new ProviderDirectoryFactory(rvm.Context).FindObject(rvm.MedicationSIG.ProviderDirectoryUid);
			ProviderDirectory supPD = new ProviderDirectoryFactory(rvm.Context).FindObject(rvm.MedicationSIG.SupervisingProviderDirectoryUid);
			// The current user is checked as the authorizing agent; ValidatePVD_PC validates that
			// person's name only when they are not the prescriber.
			Person authorizingPrescriberAgent = new PersonFactory(rvm.Context).FindObject(currentUserGuid);

			messages.AddRange(ValidatePVD_PC(ePrescribeType, presPD, authorizingPrescriberAgent, rvm.MedicationSIG.IsControlledDrug));
			// The supervisor entry, the supervising provider, the visit's service site and the
			// practice settings are handed on together for the supervisor checks.
			messages.AddRange(ValidatePVD_SU(supPD, rvm.MedicationSIG.SupervisingProvider, rvm.Visit.ServiceSite, PracticeSettings.GetPracticeSettings(rvm.Context, true)));

			messages.AddRange(ValidateDRU(rvm.MedicationSIG));

			// At most one license message is added: a provider license is only checked when the
			// practice is licensed.
			if(!eRxLicensePractice)
			{
				messages.Add("Practice is not licensed for E-prescribing");
			}
			else if(!eRxLicenseProvider)
			{
				messages.Add("Provider is not licensed for E-prescribing");
			}

			// Accepted refills skip the directory-entry/receiver check and the patient check; new
			// prescriptions get both.
			if(!isRefillAccept)
			{
				// The same presPD object is used here, so a clinic name that ValidatePVD_PC
				// replaced is the value seen from now on.
				messages.AddRange(ValidateUIB(presPD, rvm.Pharmacy));
				messages.AddRange(ValidatePTT(rvm.Visit.Patient));
			}

			return messages;
		}

		/// <summary>
		/// Checks the prescriber's SPI and the receiving pharmacy's ID. A missing pharmacy or
		/// provider entry returns at once with a single message; otherwise every failing rule adds
		/// its own message.
		/// </summary>
		private static List<string> ValidateUIB(ProviderDirectory providerDirectory, ListPharmacy pharmacy)
		{
			if(pharmacy == null) return new List<string>() { "Pharmacy is not valid" };
			// A pharmacy with no master pharmacy is treated the same as no pharmacy, which also
			// keeps the MasterPharmacy reads below from being reached in that case.
			if(pharmacy.MasterPharmacyUid == Guid.Empty) return new List<string>() { "Pharmacy is not valid" };

			if(providerDirectory == null) return new List<string>() { "Provider has not been set up to ePrescribe for selected Service Site" };

			List<string> messages = new List<string>();
			// The SPI rules stack: an SPI such as "ABC_1" adds both the incomplete message and the
			// wrong-length message, while an empty SPI adds only the not-located message.
			if(string.IsNullOrEmpty(providerDirectory.SPI)) messages.Add("Surescripts ePrescribe directory entry not located for Provider");
			if(!string.IsNullOrEmpty(providerDirectory.SPI) && providerDirectory.SPI.Contains("_")) messages.Add("Surescripts ePrescribe directory not completed for Provider");
			if(!string.IsNullOrEmpty(providerDirectory.SPI) && providerDirectory.SPI.Length != 13) messages.Add("Provider SPI must be 13 characters in length");
			// The pharmacy ID is read from the master pharmacy record, not from the practice's own
			// pharmacy entry.
			if(string.IsNullOrEmpty(pharmacy.MasterPharmacy.PharmacyID)) messages.Add("Pharmacy ID is not set");
			if(!string.IsNullOrEmpty(pharmacy.MasterPharmacy.PharmacyID) && pharmacy.MasterPharmacy.PharmacyID.Length > 35) messages.Add("Pharmacy ID is too long (maximum length allowed for ePrescribing is 35 characters)");

			return messages;
		}

		/// <summary>
		/// Returns the input with its tenth character replaced by a computed check digit, so a
		/// caller can compare the result with the original. Input that is null, empty or not
		/// exactly 10 characters comes back unchanged.
		/// </summary>
		internal static string LunhCheckDigits(string npi)
		{
			if(string.IsNullOrEmpty(npi)) return npi;
			if(npi.Length != 10) return npi;

			// The running sum starts at 24, not 0, and the final check digit depends on this
			// starting value.
			int sum = 24;
			// Only the first nine characters are summed; the tenth is the digit being recomputed.
			for(int i = 0; i < npi.Length - 1; i++)
			{
				// Even positions (0, 2, 4, 6, 8) are doubled and odd positions are taken as they
				// are.
				int digit = (npi[i] - '0') * ((i % 2 == 0) ? 2 : 1);
				// A doubled value of 10 to 18 adds its two digits, for example 14 gives 4 + 1 = 5.
				sum += digit < 10 ? digit : digit % 10 + 1;
			}

			// For example, "1234567893": the nine products reduce to 2, 2, 6, 4, 1, 6, 5, 8 and 9,
			// which sum to 43, so the total is 67. The check digit is 10 - 7 = 3, and the result
			// equals the input. An int added to a string is appended as its decimal text.
			return(npi.Substring(0, npi.Length - 1) + ((sum % 10 == 0) ? 0 : 10 - (sum % 10)));
		}

		/// <summary>
		/// Returns a single message when the directory entry, its provider or the provider's person
		/// is missing or inactive. Otherwise it collects every failing field rule. It also reads
		/// the clearinghouse record and can change providerDirectory.ClinicName.
		/// </summary>
		internal static List<string> ValidatePVD_PC(ePrescribeType ePrescribeType, ProviderDirectory providerDirectory, Person authorizingPrescriberAgent, bool isControlledDrug)
		{
			if(providerDirectory == null) return new List<string>() { "Provider is not valid" };
			if(providerDirectory.Provider == null) return new List<string>() { "Provider not found" };
			if(providerDirectory.Provider.Inactive) return new List<string>() { "Provider inactive" };
			if(providerDirectory.Provider.Person.Inactive) return new List<string>() { "Provider person inactive" };

			List<string> messages = new List<string>();

			if(string.IsNullOrEmpty(providerDirectory.NPI))
				messages.Add("Provider NPI number is required");

			if(!string.IsNullOrEmpty(providerDirectory.NPI) && providerDirectory.NPI.Length != 10)
				messages.Add("Provider NPI number must be 10 characters long)");

			// A 10-character NPI that fails here shows the value with the expected check digit. A
			// wrong-length NPI passes this comparison unchanged and gets only the length message
			// above.
			if(!string.IsNullOrEmpty(providerDirectory.NPI) && providerDirectory.NPI != LunhCheckDigits(providerDirectory.NPI))
				messages.Add("Provider NPI does not pass Lunh Digit Check (" + LunhCheckDigits(providerDirectory.NPI) + ")");

			if(isControlledDrug && string.IsNullOrEmpty(providerDirectory.DEANumber))
				messages.Add("Provider DEA number is required for controlled substance prescriptions");
			if(!string.IsNullOrEmpty(providerDirectory.DEANumber) && providerDirectory.DEANumber.Length > 25)
				messages.Add("Provider DEA number is too long (maximum length allowed for ePrescribing is 25 characters)");

			//StateLicenseNumber
			if(!string.IsNullOrEmpty(providerDirectory.StateLicenseNumber) && providerDirectory.StateLicenseNumber.Length > 35)
				messages.Add("Provider State License number is too long (maximum length allowed for ePrescribing is 35 characters)");

			//SocialSecurity
			if(!string.IsNullOrEmpty(providerDirectory.SocialSecurity) && providerDirectory.SocialSecurity.Length > 35)
				messages.Add("Provider Social Security number is too long (maximum length allowed for ePrescribing is 35 characters)");

			//FileID
			if(!string.IsNullOrEmpty(providerDirectory.FileID) && providerDirectory.FileID.Length > 35)
				messages.Add("Provider FileID number is too long (maximum length allowed for ePrescribing is 35 characters)");

			//MedicareNumber
			if(!string.IsNullOrEmpty(providerDirectory.MedicareNumber) && providerDirectory.MedicareNumber.Length > 35)
				messages.Add("Provider Medicare number is too long (maximum length allowed for ePrescribing is 35 characters)");

			//MedicaidNumber
			if(!string.IsNullOrEmpty(providerDirectory.MedicaidNumber) && providerDirectory.MedicaidNumber.Length > 35)
				messages.Add("Provider Medicaid number is too long (maximum length allowed for ePrescribing is 35 characters)");

			//DentistLicenseNumber
			if(!string.IsNullOrEmpty(providerDirectory.DentistLicenseNumber) && providerDirectory.DentistLicenseNumber.Length > 35)
				messages.Add("Provider Dentist License number is too long (maximum length allowed for ePrescribing is 35 characters)");

			//UPIN
			if(!string.IsNullOrEmpty(providerDirectory.UPIN) && providerDirectory.UPIN.Length > 35)
				messages.Add("Provider UPIN number is too long (maximum length allowed for ePrescribing is 35 characters)");

			//PPONumber
			if(!string.IsNullOrEmpty(providerDirectory.PPONumber) && providerDirectory.PPONumber.Length > 35)
				messages.Add("Provider PPO number is too long (maximum length allowed for ePrescribing is 35 characters)");

			//PriorAuthorization
			if(!string.IsNullOrEmpty(providerDirectory.PriorAuthorization) && providerDirectory.PriorAuthorization.Length > 35)
				messages.Add("Provider Prior Authorization number is too long (maximum length allowed for ePrescribing is 35 characters)");

			//MutuallyDefined
			if(!string.IsNullOrEmpty(providerDirectory.MutuallyDefined) && providerDirectory.MutuallyDefined.Length > 35)
				messages.Add("Provider Mutually Defined number is too long (maximum length allowed for ePrescribing is 35 characters)");

			//SpecialtyCode
			if(!string.IsNullOrEmpty(providerDirectory.SpecialtyCode) && providerDirectory.SpecialtyCode.Length > 10)
				messages.Add("Provider specialty code is too long (maximum length allowed for ePrescribing is 10 characters)");

			//FirstName
			if(string.IsNullOrEmpty(providerDirectory.Provider.Person.FirstName))
				messages.Add("Provider's first name is required");

			//LastName
			if(string.IsNullOrEmpty(providerDirectory.Provider.Person.LastName))
				messages.Add("Provider's last name is required");

			//Title
			if(!string.IsNullOrEmpty(providerDirectory.Provider.Person.Prefix) && providerDirectory.Provider.Person.Prefix.Length > 10)
				messages.Add("Provider's title is too long (maximum length allowed for ePrescribing is 10 characters)");

			//FirstName length
			if(!string.IsNullOrEmpty(providerDirectory.Provider.Person.FirstName) && providerDirectory.Provider.Person.FirstName.Length > 35)
				messages.Add("Provider's first name is too long (maximum length allowed for ePrescribing is 35 characters)");

			//MiddleName
			if(!string.IsNullOrEmpty(providerDirectory.Provider.Person.MiddleName) && providerDirectory.Provider.Person.MiddleName.Length > 35)
				messages.Add("Provider's middle name is too long (maximum length allowed for ePrescribing is 35 characters)");

			//LastName
			if(!string.IsNullOrEmpty(providerDirectory.Provider.Person.LastName) && providerDirectory.Provider.Person.LastName.Length > 35)
				messages.Add("Provider's last name is too long (maximum length allowed for ePrescribing is 35 characters)");

			//Suffix
			if(!string.IsNullOrEmpty(providerDirectory.Provider.Person.Suffix) && providerDirectory.Provider.Person.Suffix.Length > 10)
				messages.Add("Provider's suffix is too long (maximum length allowed for ePrescribing is 10 characters)");

			//ClinicName
			if(string.IsNullOrEmpty(providerDirectory.ClinicName) || providerDirectory.ClinicName.Length > 35)
			{
				// A clinic name that is missing or over 35 characters is replaced with the
				// Surescripts clearinghouse's clinic name. This happens only when that name
				// exists, fits in 35 characters and differs from the current one.
				ListPharmacyClearinghouse clearinghouse = new ListPharmacyClearinghouseFactory(providerDirectory.Context).FindObject(SystemGuid.PharmacyClearinghouseSureScriptsUid);
				// This assigns to the directory entry passed in, so the caller's object keeps the
				// substituted name after this method returns.
				if(clearinghouse != null && !string.IsNullOrEmpty(clearinghouse.ClinicName) && clearinghouse.ClinicName.Length <= 35 && providerDirectory.ClinicName != clearinghouse.ClinicName) providerDirectory.ClinicName = clearinghouse.ClinicName;
			}
			// These checks run after the substitution, so they report only when no usable
			// clearinghouse name was available.
			if(string.IsNullOrEmpty(providerDirectory.ClinicName))
				messages.Add("Clearinghouse/Partner Clinic Name is required");
			if(!string.IsNullOrEmpty(providerDirectory.ClinicName) && providerDirectory.ClinicName.Length > 35)
				messages.Add("Clearinghouse/Partner Clinic Name is too long (maximum length allowed for ePrescribing is 35 characters)");

			//address
			if(providerDirectory.Address == null || providerDirectory.Address.IsEmpty)
			{
				// A missing or empty address gives one message, and the separate field checks are
				// skipped.
				messages.Add("Provider's address is required");
			}
			else
			{
				if(string.IsNullOrEmpty(providerDirectory.Address.Address1)) messages.Add("Provider's address line1 is required");
				if(string.IsNullOrEmpty(providerDirectory.Address.City)) messages.Add("Provider's city is required");
				if(string.IsNullOrEmpty(providerDirectory.Address.State)) messages.Add("Provider's state is required");
				if(string.IsNullOrEmpty(providerDirectory.Address.Zip)) messages.Add("Provider's zip is required");
				if(!string.IsNullOrEmpty(providerDirectory.Address.Address1) && providerDirectory.Address.Address1.Length > 35) messages.Add("Provider line1 of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
				if(!string.IsNullOrEmpty(providerDirectory.Address.Address2) && providerDirectory.Address.Address2.Length > 35) messages.Add("Provider line2 of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
				if(!string.IsNullOrEmpty(providerDirectory.Address.City) && providerDirectory.Address.City.Length > 35) messages.Add("Provider city name of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
				if(!string.IsNullOrEmpty(providerDirectory.Address.State) && providerDirectory.Address.State.Length > 9) messages.Add("Provider state of the primary address is too long (maximum length allowed for ePrescribing is 9 characters)");
				// Hyphens are removed before the length check, so "12345-6789" counts as 9
				// characters and passes.
				if(!string.IsNullOrEmpty(providerDirectory.Address.Zip) && providerDirectory.Address.Zip.Replace("-", "").Length > 9) messages.Add("Provider zip of the primary address is too long (maximum length allowed for ePrescribing is 9 numeric characters)");
			}

			// Both phone numbers are required, so an entry with only Phone1 still gets a message.
			if(providerDirectory.Phone1 == null || providerDirectory.Phone1.IsEmpty) messages.Add("Provider's phone 1 is required");
			//phone2
			if(providerDirectory.Phone2 == null || providerDirectory.Phone2.IsEmpty) messages.Add("Provider's phone 2 is required");

			// Cancel messages are exempt, so a controlled-drug prescription can be cancelled even
			// when EPCS is not enabled for the entry.
			if(isControlledDrug && ePrescribeType != ePrescribeType.CancelRx && !providerDirectory.IsEPCSEnabled)
				messages.Add("Controlled drug CANNOT be ePrescribed");

			// Each message type needs its matching enabled flag on the directory entry; a type
			// with no case here adds nothing.
			switch(ePrescribeType)
			{
				case ePrescribeType.NewRx:
					if(!providerDirectory.IsNewRxEnabled) messages.Add("Provider not configured for ePrescribing");
					break;
				case ePrescribeType.RefillRx:
					if(!providerDirectory.IsRefillRxEnabled) messages.Add("Provider not configured for RefillRx");
					break;
				case ePrescribeType.ChangeRx:
					if(!providerDirectory.IsChangeRxEnabled) messages.Add("Provider not configured for ChangeRx");
					break;
				case ePrescribeType.CancelRx:
					if(!providerDirectory.IsCancelRxEnabled) messages.Add("Provider not configured for CancelRx");
					break;
			}

			// The current user's name is validated only when they are a different person from the
			// prescriber. A null agent, meaning the user was not found, skips these checks
			// entirely.
			if(authorizingPrescriberAgent != null && authorizingPrescriberAgent.PersonUid != providerDirectory.Provider.PersonUid)
			{
				//FirstName
				if(string.IsNullOrEmpty(authorizingPrescriberAgent.FirstName))
					messages.Add("Current User's first name is required");

				//LastName
				if(string.IsNullOrEmpty(authorizingPrescriberAgent.LastName))
					messages.Add("Current User's last name is required");

				//Title
				if(!string.IsNullOrEmpty(authorizingPrescriberAgent.Prefix) && authorizingPrescriberAgent.Prefix.Length > 10)
					messages.Add("Current User's title is too long (maximum length allowed for ePrescribing is 10 characters)");

				//FirstName length
				if(!string.IsNullOrEmpty(authorizingPrescriberAgent.FirstName) && authorizingPrescriberAgent.FirstName.Length > 35)
					messages.Add("Current User's first name is too long (maximum length allowed for ePrescribing is 35 characters)");

				//MiddleName
				if(!string.IsNullOrEmpty(authorizingPrescriberAgent.MiddleName) && authorizingPrescriberAgent.MiddleName.Length > 35)
					messages.Add("Current User's middle name is too long (maximum length allowed for ePrescribing is 35 characters)");

				//LastName
				if(!string.IsNullOrEmpty(authorizingPrescriberAgent.LastName) && authorizingPrescriberAgent.LastName.Length > 35)
					messages.Add("Current User's last name is too long (maximum length allowed for ePrescribing is 35 characters)");

				//Suffix
				if(!string.IsNullOrEmpty(authorizingPrescriberAgent.Suffix) && authorizingPrescriberAgent.Suffix.Length > 10)
					messages.Add("Current User's suffix is too long (maximum length allowed for ePrescribing is 10 characters)");
			}

			// Messages come back in the order the checks run, and duplicates cannot occur because
			// each rule adds at most one message.
			return messages;
		}
	}
}
