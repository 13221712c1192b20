/*
 * Checks a supervising provider's data against ePrescribing limits and returns a list of readable
 * error messages, where an empty list means no problem was found. The single method first stops
 * early on a missing or inactive provider, then runs every remaining check and appends one message
 * per failure instead of stopping at the first. When a provider directory entry is passed, the
 * identifier, name, address and phone checks read from it; otherwise they read from the provider
 * and its person record. The address check uses the first source that applies: the directory
 * entry, then the provider's person, then the service site, then the practice settings. Most
 * limits are literal constants, but the address-line limit comes from SigAddressMax, and the NPI
 * and zip checks go through LunhCheckDigits and zipValidate.
 */
using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
	public partial class PrescribeService : IPrescribeService
	{
		/// <summary>
		/// Returns every failure collected in out1, in check order, so callers can treat an empty
		/// list as passing. The pharmacy and isControlledDrug arguments are used only to work out
		/// the address-line limit through SigAddressMax. The inactive flags are always read from
		/// supervisingProvider, even when a directory entry supplies the other data.
		/// </summary>
		public  List<string> ValidatePVD_SU(
			ProviderDirectory supervisingProviderDirectory,
			Provider supervisingProvider,
			ListServiceSite serviceSite,
			PracticeSettings practiceSettings,
			ListPharmacy pharmacy,
			bool isControlledDrug)
		{
			// A missing supervising provider is not treated as an error: an empty list is returned
			// and no other argument is looked at, so validation passes as far as this method is
			// concerned.
			if (supervisingProvider == null)
			{
				return new List<string>();
			}

			// Inactive checks short-circuit, returning a one-message list at once, so an inactive
			// provider gets no field-level messages even if other data is also bad.
			if (supervisingProvider.Inactive)
			{
				return new List<string>() { "Supervising Provider inactive" };
			}

			// Person is dereferenced here without a null check, so callers must supply a provider
			// whose Person is set. This flag is checked only after the provider-level flag, so a
			// provider that is inactive and also has an inactive person yields only the first
			// message.
			if (supervisingProvider.Person.Inactive)
			{
				return new List<string>() { "Supervising Provider person inactive" };
			}

			// Collects every message from here to the end. The checks are independent, so one
			// field can add more than one message; for example, a bad NPI can fail both the length
			// check and the check-digit check.
			var out1 = new List<string>();

			// The identifier checks use the directory entry when one is given. The else branch
			// falls back to the provider itself, and there only the NPI and DEA are checked.
			if (supervisingProviderDirectory != null)
			{
				// A null or empty NPI skips both NPI checks, so a missing NPI adds no message. A
				// 9-character NPI adds this message, and it also adds the check-digit message
				// below if it differs from what LunhCheckDigits returns.
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.NPI) &&
					supervisingProviderDirectory.NPI.Length != 10)
				{
					out1.Add("Supervising Provider NPI number must be 10 characters long");
				}

				// The NPI must equal the string that LunhCheckDigits returns for the same NPI. On
				// a mismatch, that returned value is shown in parentheses. LunhCheckDigits is
				// called a second time to build the text, so it has to give the same result for
				// the same input.
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.NPI) &&
					supervisingProviderDirectory.NPI != LunhCheckDigits(supervisingProviderDirectory.NPI))
				{
					out1.Add("Supervising Provider NPI does not pass Lunh Digit Check (" + LunhCheckDigits(supervisingProviderDirectory.NPI) + ")");
				}

				// DEA numbers allow up to 25 characters, because the test is strictly greater
				// than: 25 characters pass and 26 fail.
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.DEANumber) &&
					supervisingProviderDirectory.DEANumber.Length > 25)
				{
					out1.Add("Supervising Provider DEA number is too long (maximum length allowed for ePrescribing is 25 characters)");
				}

				// This check and the identifier checks after it share a 35-character ceiling. Each
				// runs only on a non-empty value, so blank identifiers never produce a message.
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.StateLicenseNumber) &&
					supervisingProviderDirectory.StateLicenseNumber.Length > 35)
				{
					out1.Add("Supervising Provider State License number is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProviderDirectory.SocialSecurity) &&
					supervisingProviderDirectory.SocialSecurity.Length > 35)
				{
					out1.Add("Supervising Provider Social Security number is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProviderDirectory.FileID) &&
					supervisingProviderDirectory.FileID.Length > 35)
				{
					out1.Add("Supervising Provider FileID number is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProviderDirectory.MedicareNumber) &&
					supervisingProviderDirectory.MedicareNumber.Length > 35)
				{
					out1.Add("Supervising Provider Medicare number is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProviderDirectory.MedicaidNumber) &&
					supervisingProviderDirectory.MedicaidNumber.Length > 35)
				{
					out1.Add("Supervising Provider Medicaid number is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProviderDirectory.DentistLicenseNumber) &&
					supervisingProviderDirectory.DentistLicenseNumber.Length > 35)
				{
					out1.Add("Supervising Provider Dentist License number is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProviderDirectory.UPIN) &&
					supervisingProviderDirectory.UPIN.Length > 35)
				{
					out1.Add("Supervising Provider UPIN number is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProviderDirectory.PPONumber) &&
					supervisingProviderDirectory.PPONumber.Length > 35)
				{
					out1.Add("Supervising Provider PPO number is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProviderDirectory.PriorAuthorization) &&
					supervisingProviderDirectory.PriorAuthorization.Length > 35)
				{
					out1.Add("Supervising Provider Prior Authorization number is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProviderDirectory.MutuallyDefined) &&
					supervisingProviderDirectory.MutuallyDefined.Length > 35)
				{
					out1.Add("Supervising Provider Mutually Defined number is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				// The message labels Data2000WaiverID as NADEAN, so a search for the property name
				// will not find this message text.
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.Data2000WaiverID) &&
					supervisingProviderDirectory.Data2000WaiverID.Length > 35)
				{
					out1.Add("Supervising Provider NADEAN is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProviderDirectory.StateControlSubstanceNumber) &&
					supervisingProviderDirectory.StateControlSubstanceNumber.Length > 35)
				{
					out1.Add("Supervising Provider State Control Substance Number is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				// CertificateToPrescribe is labelled CTP in the message, and on the next check
				// REMSHealthcareProviderEnrollmentID is labelled REMS ID.
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.CertificateToPrescribe) &&
					supervisingProviderDirectory.CertificateToPrescribe.Length > 35)
				{
					out1.Add("Supervising Provider CTP is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProviderDirectory.HIN) &&
					supervisingProviderDirectory.HIN.Length > 35)
				{
					out1.Add("Supervising Provider HIN is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProviderDirectory.REMSHealthcareProviderEnrollmentID) &&
					supervisingProviderDirectory.REMSHealthcareProviderEnrollmentID.Length > 35)
				{
					out1.Add("Supervising Provider REMS ID is too long (maximum length allowed for ePrescribing is 35 characters)");
				}
			}
			else
			{
				// Used when there is no directory entry: only the NPI and the provider's DEA
				// property are checked, with the same 10-character and 25-character rules as the
				// directory path.
				if (!string.IsNullOrEmpty(supervisingProvider.NPI) &&
					supervisingProvider.NPI.Length != 10)
				{
					out1.Add("Supervising Provider NPI number must be 10 characters long");
				}

				if (!string.IsNullOrEmpty(supervisingProvider.NPI) &&
					supervisingProvider.NPI != LunhCheckDigits(supervisingProvider.NPI))
				{
					// Same check-digit rule as the directory path, using the provider's own NPI.
					out1.Add("Supervising Provider NPI does not pass Lunh Digit Check (" + LunhCheckDigits(supervisingProvider.NPI) + ")");
				}

				if (!string.IsNullOrEmpty(supervisingProvider.DEA) &&
					supervisingProvider.DEA.Length > 25)
				{
					out1.Add("Supervising Provider DEA number is too long (maximum length allowed for ePrescribing is 25 characters)");
				}
			}


			// The specialty code is checked only on the directory entry, with a 10-character
			// limit; the provider fallback path has no specialty check.
			if (supervisingProviderDirectory != null)
			{
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.SpecialtyCode) &&
					supervisingProviderDirectory.SpecialtyCode.Length > 10)
				{
					out1.Add("Supervising Provider specialty code is too long (maximum length allowed for ePrescribing is 10 characters)");
				}
			}


			// Name checks reach the person through the directory entry's Provider, not through
			// supervisingProvider, so the directory's linked Provider and Person must be set
			// whenever a directory entry is passed.
			if (supervisingProviderDirectory != null)
			{
				// First and last names are required, while prefix, middle name and suffix are
				// optional but length-limited. A missing first name adds only the required
				// message, because the length check below skips empty values.
				if (string.IsNullOrEmpty(supervisingProviderDirectory.Provider.Person.FirstName))
				{
					out1.Add("Supervising Provider's first name is required");
				}
				if (string.IsNullOrEmpty(supervisingProviderDirectory.Provider.Person.LastName))
				{
					out1.Add("Supervising Provider's last name is required");
				}

				// The prefix is reported as the title. Like the suffix it is limited to 10
				// characters, while first, middle and last names allow 35.
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.Provider.Person.Prefix) &&
					supervisingProviderDirectory.Provider.Person.Prefix.Length > 10)
				{
					out1.Add("Supervising Provider's title is too long (maximum length allowed for ePrescribing is 10 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProviderDirectory.Provider.Person.FirstName) &&
					supervisingProviderDirectory.Provider.Person.FirstName.Length > 35)
				{
					out1.Add("Supervising Provider's first name is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProviderDirectory.Provider.Person.MiddleName) &&
					supervisingProviderDirectory.Provider.Person.MiddleName.Length > 35)
				{
					out1.Add("Supervising Provider's middle name is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProviderDirectory.Provider.Person.LastName) &&
					supervisingProviderDirectory.Provider.Person.LastName.Length > 35)
				{
					out1.Add("Supervising Provider's last name is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProviderDirectory.Provider.Person.Suffix) &&
					supervisingProviderDirectory.Provider.Person.Suffix.Length > 10)
				{
					out1.Add("Supervising Provider's suffix is too long (maximum length allowed for ePrescribing is 10 characters)");
				}
			}
			else
			{
				// Without a directory entry, the same name rules and limits apply to the
				// provider's own person record.
				if (string.IsNullOrEmpty(supervisingProvider.Person.FirstName))
				{
					out1.Add("Supervising Provider's first name is required");
				}
				if (string.IsNullOrEmpty(supervisingProvider.Person.LastName))
				{
					out1.Add("Supervising Provider's last name is required");
				}

				if (!string.IsNullOrEmpty(supervisingProvider.Person.Prefix) &&
					supervisingProvider.Person.Prefix.Length > 10)
				{
					out1.Add("Supervising Provider's title is too long (maximum length allowed for ePrescribing is 10 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProvider.Person.FirstName) &&
					supervisingProvider.Person.FirstName.Length > 35)
				{
					out1.Add("Supervising Provider's first name is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProvider.Person.MiddleName) &&
					supervisingProvider.Person.MiddleName.Length > 35)
				{
					out1.Add("Supervising Provider's middle name is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProvider.Person.LastName) &&
					supervisingProvider.Person.LastName.Length > 35)
				{
					out1.Add("Supervising Provider's last name is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProvider.Person.Suffix) &&
					supervisingProvider.Person.Suffix.Length > 10)
				{
					out1.Add("Supervising Provider's suffix is too long (maximum length allowed for ePrescribing is 10 characters)");
				}
			}

			// A non-null directory entry always decides the address, even when its address is
			// missing. Otherwise the provider's person address, then the service site address,
			// then the practice main address is used, and each of these fallbacks is chosen only
			// when its line1, city, state and zip are all non-empty.
			if (supervisingProviderDirectory != null)
			{
                // A null address, or one the Address type reports as empty, adds a single message
                // and skips the field checks. A missing directory address therefore never also
                // produces line1, city, state or zip messages.
                if (supervisingProviderDirectory.Address == null ||
					supervisingProviderDirectory.Address.IsEmpty)
				{
					out1.Add("Supervising Provider's address is required");
				}
				else
				{
					// Each missing required field adds its own message, so an address with only
					// line1 set yields three messages: city, state and zip.
					if (string.IsNullOrEmpty(supervisingProviderDirectory.Address.Address1))
					{
						out1.Add("Supervising Provider's address line1 is required");
					}
					if (string.IsNullOrEmpty(supervisingProviderDirectory.Address.City))
					{
						out1.Add("Supervising Provider's city is required");
					}
					if (string.IsNullOrEmpty(supervisingProviderDirectory.Address.State))
					{
						out1.Add("Supervising Provider's state is required");
					}
					if (string.IsNullOrEmpty(supervisingProviderDirectory.Address.Zip))
					{
						out1.Add("Supervising Provider's zip is required");
					}

					// The address-line limit is not fixed: SigAddressMax works it out from the
					// pharmacy and the controlled-drug flag. It is called again to build the
					// message, so the limit shown matches the one tested.
					if (!string.IsNullOrEmpty(supervisingProviderDirectory.Address.Address1) &&
						supervisingProviderDirectory.Address.Address1.Length > SigAddressMax(pharmacy, isControlledDrug))
					{
						out1.Add($"Supervising Provider line1 of the primary address is too long (maximum length allowed for ePrescribing is {SigAddressMax(pharmacy, isControlledDrug)} characters)");
					}

					// Line2 is optional and only length-checked, against the same SigAddressMax
					// limit as line1.
					if (!string.IsNullOrEmpty(supervisingProviderDirectory.Address.Address2) &&
						supervisingProviderDirectory.Address.Address2.Length > SigAddressMax(pharmacy, isControlledDrug))
					{
						out1.Add($"Supervising Provider line2 of the primary address is too long (maximum length allowed for ePrescribing is {SigAddressMax(pharmacy, isControlledDrug)} characters)");
					}

					if (!string.IsNullOrEmpty(supervisingProviderDirectory.Address.City) &&
						supervisingProviderDirectory.Address.City.Length > 35)
					{
						out1.Add("Supervising Provider city name of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
					}

					// The state allows up to 9 characters, so a two-letter code passes and a
					// 10-character value fails.
					if (!string.IsNullOrEmpty(supervisingProviderDirectory.Address.State) &&
						supervisingProviderDirectory.Address.State.Length > 9)
					{
						out1.Add("Supervising Provider state of the primary address is too long (maximum length allowed for ePrescribing is 9 characters)");
					}

					// The directory zip goes to zipValidate as stored, hyphens included. Any
					// rejection is reported with the same 9-numeric-character wording.
					if (!string.IsNullOrEmpty(supervisingProviderDirectory.Address.Zip) &&
						!zipValidate(supervisingProviderDirectory.Address.Zip))
					{
						out1.Add("Supervising Provider zip of the primary address is too long (maximum length allowed for ePrescribing is 9 numeric characters)");
					}
				}
			}
			else if (
				supervisingProvider.Person.Address1 != null &&
				!string.IsNullOrEmpty(supervisingProvider.Person.Address1.Address1) &&
				!string.IsNullOrEmpty(supervisingProvider.Person.Address1.City) &&
				!string.IsNullOrEmpty(supervisingProvider.Person.Address1.State) &&
				!string.IsNullOrEmpty(supervisingProvider.Person.Address1.Zip))
			{
				// Reached only when there is no directory entry and the provider's person Address1
				// has line1, city, state and zip all set.
				if (string.IsNullOrEmpty(supervisingProvider.Person.Address1.Address1))
				{
					out1.Add("Supervising Provider's address line1 is required");
				}
				if (string.IsNullOrEmpty(supervisingProvider.Person.Address1.City))
				{
					out1.Add("Supervising Provider's city is required");
				}
				if (string.IsNullOrEmpty(supervisingProvider.Person.Address1.State))
				{
					out1.Add("Supervising Provider's state is required");
				}
				if (string.IsNullOrEmpty(supervisingProvider.Person.Address1.Zip))
				{
					out1.Add("Supervising Provider's zip is required");
				}
				// The length limits match the directory path: SigAddressMax for both lines, 35 for
				// the city and 9 for the state.
				if (!string.IsNullOrEmpty(supervisingProvider.Person.Address1.Address1) &&
					supervisingProvider.Person.Address1.Address1.Length > SigAddressMax(pharmacy, isControlledDrug))
				{
					out1.Add($"Supervising Provider line1 of the primary address is too long (maximum length allowed for ePrescribing is {SigAddressMax(pharmacy, isControlledDrug)} characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProvider.Person.Address1.Address2) &&
					supervisingProvider.Person.Address1.Address2.Length > SigAddressMax(pharmacy, isControlledDrug))
				{
					out1.Add($"Supervising Provider line2 of the primary address is too long (maximum length allowed for ePrescribing is {SigAddressMax(pharmacy, isControlledDrug)} characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProvider.Person.Address1.City) &&
					supervisingProvider.Person.Address1.City.Length > 35)
				{
					out1.Add("Supervising Provider city name of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(supervisingProvider.Person.Address1.State) &&
					supervisingProvider.Person.Address1.State.Length > 9)
				{
					out1.Add("Supervising Provider state of the primary address is too long (maximum length allowed for ePrescribing is 9 characters)");
				}

				// This zip is passed as stored, so a value such as 12345-6789 reaches zipValidate
				// with its hyphen still in place.
				if (!string.IsNullOrEmpty(supervisingProvider.Person.Address1.Zip) &&
					!zipValidate(supervisingProvider.Person.Address1.Zip))
				{
					out1.Add("Supervising Provider zip of the primary address is too long (maximum length allowed for ePrescribing is 9 numeric characters)");
				}
			}

			else if (
				serviceSite != null &&
				serviceSite.Address != null &&
				!string.IsNullOrEmpty(serviceSite.Address.Address1) &&
				!string.IsNullOrEmpty(serviceSite.Address.City) &&
				!string.IsNullOrEmpty(serviceSite.Address.State) &&
				!string.IsNullOrEmpty(serviceSite.Address.Zip))
			{
				// The service site address is used only when there is no directory entry and the
				// provider has no complete person address. Messages here are labelled Service Site
				// rather than Supervising Provider.
				if (string.IsNullOrEmpty(serviceSite.Address.Address1))
				{
					out1.Add("Service Site address line1 is required");
				}
				if (string.IsNullOrEmpty(serviceSite.Address.City))
				{
					out1.Add("Service Site city is required");
				}
				if (string.IsNullOrEmpty(serviceSite.Address.State))
				{
					out1.Add("Service Site state is required");
				}
				if (string.IsNullOrEmpty(serviceSite.Address.Zip))
				{
					out1.Add("Service Site zip is required");
				}

				if (!string.IsNullOrEmpty(serviceSite.Address.Address1) &&
					serviceSite.Address.Address1.Length > SigAddressMax(pharmacy, isControlledDrug))
				{
					out1.Add($"Service Site line1 of the primary address is too long (maximum length allowed for ePrescribing is {SigAddressMax(pharmacy, isControlledDrug)} characters)");
				}

				if (!string.IsNullOrEmpty(serviceSite.Address.Address2) &&
					serviceSite.Address.Address2.Length > SigAddressMax(pharmacy, isControlledDrug))
				{
					out1.Add($"Service Site line2 of the primary address is too long (maximum length allowed for ePrescribing is {SigAddressMax(pharmacy, isControlledDrug)} characters)");
				}

				if (!string.IsNullOrEmpty(serviceSite.Address.City) &&
					serviceSite.Address.City.Length > 35)
				{
					out1.Add("Service Site city name of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(serviceSite.Address.State) &&
					serviceSite.Address.State.Length > 9)
				{
					out1.Add("Service Site state of the primary address is too long (maximum length allowed for ePrescribing is 9 characters)");
				}

				// Hyphens are removed before zipValidate, so 12345-6789 is checked as 123456789,
				// which has nine characters.
				if (!string.IsNullOrEmpty(serviceSite.Address.Zip) &&
					!zipValidate(serviceSite.Address.Zip.Replace("-", "")))
				{
					out1.Add("Service Site zip of the primary address is too long (maximum length allowed for ePrescribing is 9 numeric characters)");
				}
			}

			else if (
				practiceSettings != null &&
				practiceSettings.MainAddress != null &&
				!string.IsNullOrEmpty(practiceSettings.MainAddress.Address1) &&
				!string.IsNullOrEmpty(practiceSettings.MainAddress.City) &&
				!string.IsNullOrEmpty(practiceSettings.MainAddress.State) &&
				!string.IsNullOrEmpty(practiceSettings.MainAddress.Zip))
			{
				// The last fallback is the practice's main address, used when neither the provider
				// nor the service site has a complete address. Messages here are labelled Practice
				// Settings.
				if (string.IsNullOrEmpty(practiceSettings.MainAddress.Address1))
				{
					out1.Add("Practice Settings address line1 is required");
				}
				if (string.IsNullOrEmpty(practiceSettings.MainAddress.City))
				{
					out1.Add("Practice Settings city is required");
				}
				if (string.IsNullOrEmpty(practiceSettings.MainAddress.State))
				{
					out1.Add("Practice Settings state is required");
				}
				if (string.IsNullOrEmpty(practiceSettings.MainAddress.Zip))
				{
					out1.Add("Practice Settings zip is required");
				}

				if (!string.IsNullOrEmpty(practiceSettings.MainAddress.Address1) &&
					practiceSettings.MainAddress.Address1.Length > SigAddressMax(pharmacy, isControlledDrug))
				{
					out1.Add($"Practice Settings line1 of the primary address is too long (maximum length allowed for ePrescribing is {SigAddressMax(pharmacy, isControlledDrug)} characters)");
				}

				if (!string.IsNullOrEmpty(practiceSettings.MainAddress.Address2) &&
					practiceSettings.MainAddress.Address2.Length > SigAddressMax(pharmacy, isControlledDrug))
				{
					out1.Add($"Practice Settings line2 of the primary address is too long (maximum length allowed for ePrescribing is {SigAddressMax(pharmacy, isControlledDrug)} characters)");
				}

				if (!string.IsNullOrEmpty(practiceSettings.MainAddress.City) &&
					practiceSettings.MainAddress.City.Length > 35)
				{
					out1.Add("Practice Settings city name of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
				}

				if (!string.IsNullOrEmpty(practiceSettings.MainAddress.State) &&
					practiceSettings.MainAddress.State.Length > 9)
				{
					out1.Add("Practice Settings state of the primary address is too long (maximum length allowed for ePrescribing is 9 characters)");
				}

				// Hyphens are removed here too, as in the service site check, before the value
				// goes to zipValidate.
				if (!string.IsNullOrEmpty(practiceSettings.MainAddress.Zip) &&
					!zipValidate(practiceSettings.MainAddress.Zip.Replace("-", "")))
				{
					out1.Add("Practice Settings zip of the primary address is too long (maximum length allowed for ePrescribing is 9 numeric characters)");
				}
			}
			else
			{
				// This branch is reached when no address source is complete, and a single generic
				// message is added.
				out1.Add("Supervising Provider address is required");
			}

			// With a directory entry, both phones are checked only for presence. Without one, each
			// phone that is present is also checked for its digit count.
			if (supervisingProviderDirectory != null)
			{
				if (supervisingProviderDirectory.Phone1 == null ||
					supervisingProviderDirectory.Phone1.IsEmpty)
				{
					out1.Add("Supervising Provider's phone 1 is required");
				}
				if (supervisingProviderDirectory.Phone2 == null ||
					supervisingProviderDirectory.Phone2.IsEmpty)
				{
					out1.Add("Supervising Provider's phone 2 is required");
				}
			}
			else
			{
				// Both of the person's phones are required. A missing phone adds a required
				// message and skips that phone's digit checks.
				if (supervisingProvider.Person.Phone1 == null ||
					supervisingProvider.Person.Phone1.IsEmpty)
				{
					out1.Add("Supervising Provider's phone 1 is required");
				}
				else
				{
					// Non-digits are removed before counting, so "(555) 123-4567" has 10 digits
					// and passes. Nine digits or fewer adds the invalid message, which shows the
					// number as stored.
					if (System.Text.RegularExpressions.Regex.Replace(supervisingProvider.Person.Phone1.PhoneNumber, "[^0-9]", "").Length < 10)
					{
						out1.Add("Supervising Provider's phone 1 is invalid - " + supervisingProvider.Person.Phone1.PhoneNumber);
					}

					// More than 18 digits fails. For one number, at most one of these two checks
					// can fire, because one needs fewer than 10 digits and the other more than 18.
					if (System.Text.RegularExpressions.Regex.Replace(supervisingProvider.Person.Phone1.PhoneNumber, "[^0-9]", "").Length > 18)
					{
						out1.Add("Supervising Provider's phone 1 is too long - " + supervisingProvider.Person.Phone1.PhoneNumber + " (maximum length allowed for ePrescribing is 18 digits)");
					}
				}
				// Phone 2 is required and is checked exactly like phone 1, with the same 10 to 18
				// digit range.
				if (supervisingProvider.Person.Phone2 == null ||
					supervisingProvider.Person.Phone2.IsEmpty)
				{
					out1.Add("Supervising Provider's phone 2 is required");
				}
				else
				{
					if (System.Text.RegularExpressions.Regex.Replace(supervisingProvider.Person.Phone2.PhoneNumber, "[^0-9]", "").Length < 10)
					{
						out1.Add("Supervising Provider's phone 2 is invalid - " + supervisingProvider.Person.Phone2.PhoneNumber);
					}

					if (System.Text.RegularExpressions.Regex.Replace(supervisingProvider.Person.Phone2.PhoneNumber, "[^0-9]", "").Length > 18)
					{
						out1.Add("Supervising Provider's phone 2 is too long - " + supervisingProvider.Person.Phone2.PhoneNumber + " (maximum length allowed for ePrescribing is 18 digits)");
					}
				}
			}
			// May be empty, meaning every check passed. Otherwise messages appear in check order:
			// identifiers, specialty, names, address, then phones.
			return out1;
		}
	}
}
