/*
 * Validates the supervising provider's data for ePrescribing and returns every problem found as a
 * list of readable messages, empty when nothing is wrong. Identifier, name and address fields are
 * read from the supervising provider's directory entry when one is given, and from the provider
 * record otherwise. If there is no directory entry, the address falls back in turn to the
 * provider's own address, then the service site's address, then the practice's main address. Every
 * check runs, so one call can report many errors, listed in the order the checks appear. The only
 * early exits are a null provider and an inactive provider or person.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;

using cyviRix.Prm.BusinessObject;
using Framework;
using Neo.Framework;
using Neo;
using TXTextControl.DocumentServer;
using log4net;

namespace FrameworkBO.Util.NCPDP
{
	public partial class ePrescribeUtil
	{
		/// <summary>
		/// Builds the error list for one supervising provider; serviceSite and practiceSettings are
		/// used only as address fallbacks when supervisingProviderDirectory is null, and either may
		/// be null.
		/// </summary>
		private static List<string> ValidatePVD_SU(ProviderDirectory supervisingProviderDirectory, Provider supervisingProvider, ListServiceSite serviceSite, PracticeSettings practiceSettings)
		{
			// No supervising provider means there is nothing to check, so an empty list is
			// returned and the caller sees no errors.
			if (supervisingProvider == null) return new List<string>();
			// Inactive status is checked before anything else and returns one message, so no field
			// errors are reported for an inactive provider or an inactive person.
			if (supervisingProvider.Inactive) return new List<string>() { "Supervising Provider inactive" };
			if (supervisingProvider.Person.Inactive) return new List<string>() { "Supervising Provider person inactive" };
			// Every check below appends to this list and never stops early, so a record with
			// several bad fields gets one message per failed rule.
			List<string> _Errors = new List<string>();

			// When a directory entry exists, its identifiers take the place of the provider's own,
			// and more of them are checked: NPI, DEA and nine other numbers.
			if (supervisingProviderDirectory != null)
			{
				// An empty or null NPI skips both NPI checks, so a missing NPI is not an error
				// here. A 9-character NPI fails this length test.
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.NPI) && supervisingProviderDirectory.NPI.Length != 10)
					_Errors.Add("Supervising Provider NPI number must be 10 characters long");
				// The NPI must equal the value LunhCheckDigits returns for it, and that value is
				// put in the message. This check is separate from the length check, so one bad NPI
				// can add both messages.
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.NPI) && supervisingProviderDirectory.NPI != LunhCheckDigits(supervisingProviderDirectory.NPI))
					_Errors.Add("Supervising Provider NPI does not pass Lunh Digit Check (" + LunhCheckDigits(supervisingProviderDirectory.NPI) + ")");
				// DEA is capped at 25 characters, while every other identifier in this block is
				// capped at 35.
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.DEANumber) && supervisingProviderDirectory.DEANumber.Length > 25)
					_Errors.Add("Supervising Provider DEA number is too long (maximum length allowed for ePrescribing is 25 characters)");
				// Each remaining identifier is optional; only a non-empty value longer than 35
				// characters adds an error.
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.StateLicenseNumber) && supervisingProviderDirectory.StateLicenseNumber.Length > 35)
					_Errors.Add("Supervising Provider State License number is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.SocialSecurity) && supervisingProviderDirectory.SocialSecurity.Length > 35)
					_Errors.Add("Supervising Provider Social Security number is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.FileID) && supervisingProviderDirectory.FileID.Length > 35)
					_Errors.Add("Supervising Provider FileID number is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.MedicareNumber) && supervisingProviderDirectory.MedicareNumber.Length > 35)
					_Errors.Add("Supervising Provider Medicare number is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.MedicaidNumber) && supervisingProviderDirectory.MedicaidNumber.Length > 35)
					_Errors.Add("Supervising Provider Medicaid number is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.DentistLicenseNumber) && supervisingProviderDirectory.DentistLicenseNumber.Length > 35)
					_Errors.Add("Supervising Provider Dentist License number is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.UPIN) && supervisingProviderDirectory.UPIN.Length > 35)
					_Errors.Add("Supervising Provider UPIN number is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.PPONumber) && supervisingProviderDirectory.PPONumber.Length > 35)
					_Errors.Add("Supervising Provider PPO number is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.PriorAuthorization) && supervisingProviderDirectory.PriorAuthorization.Length > 35)
					_Errors.Add("Supervising Provider Prior Authorization number is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.MutuallyDefined) && supervisingProviderDirectory.MutuallyDefined.Length > 35)
					_Errors.Add("Supervising Provider Mutually Defined number is too long (maximum length allowed for ePrescribing is 35 characters)");
			}
			else
			{
				// Without a directory entry, only NPI and DEA are checked, read from the provider
				// record, with the same rules as the directory branch.
				if (!string.IsNullOrEmpty(supervisingProvider.NPI) && supervisingProvider.NPI.Length != 10)
					_Errors.Add("Supervising Provider NPI number must be 10 characters long");
				if (!string.IsNullOrEmpty(supervisingProvider.NPI) && supervisingProvider.NPI != LunhCheckDigits(supervisingProvider.NPI))
					_Errors.Add("Supervising Provider NPI does not pass Lunh Digit Check (" + LunhCheckDigits(supervisingProvider.NPI) + ")");
				if (!string.IsNullOrEmpty(supervisingProvider.DEA) && supervisingProvider.DEA.Length > 25)
					_Errors.Add("Supervising Provider DEA number is too long (maximum length allowed for ePrescribing is 25 characters)");
			}
			// Specialty code is checked only when a directory entry exists, because the provider
			// record is not consulted for it. It is capped at 10 characters.
			if (supervisingProviderDirectory != null && !string.IsNullOrEmpty(supervisingProviderDirectory.SpecialtyCode) && supervisingProviderDirectory.SpecialtyCode.Length > 10)
				_Errors.Add("Supervising Provider specialty code is too long (maximum length allowed for ePrescribing is 10 characters)");

			// Name fields come from the person reached through the directory entry's Provider, not
			// from the supervisingProvider argument, so the two can differ if they refer to
			// different records.
			if (supervisingProviderDirectory != null)
			{
				// First and last names are required. An empty name gets only the "required"
				// message, because each length check below first tests that the value is
				// non-empty.
				if (string.IsNullOrEmpty(supervisingProviderDirectory.Provider.Person.FirstName))
					_Errors.Add("Supervising Provider's first name is required");
				if (string.IsNullOrEmpty(supervisingProviderDirectory.Provider.Person.LastName))
					_Errors.Add("Supervising Provider's last name is required");
				// The Prefix field is reported to the user as "title". Prefix and suffix are
				// capped at 10 characters, and the name parts at 35.
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.Provider.Person.Prefix) && supervisingProviderDirectory.Provider.Person.Prefix.Length > 10)
					_Errors.Add("Supervising Provider's title is too long (maximum length allowed for ePrescribing is 10 characters)");
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.Provider.Person.FirstName) && supervisingProviderDirectory.Provider.Person.FirstName.Length > 35)
					_Errors.Add("Supervising Provider's first name is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.Provider.Person.MiddleName) && supervisingProviderDirectory.Provider.Person.MiddleName.Length > 35)
					_Errors.Add("Supervising Provider's middle name is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.Provider.Person.LastName) && supervisingProviderDirectory.Provider.Person.LastName.Length > 35)
					_Errors.Add("Supervising Provider's last name is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProviderDirectory.Provider.Person.Suffix) && supervisingProviderDirectory.Provider.Person.Suffix.Length > 10)
					_Errors.Add("Supervising Provider's suffix is too long (maximum length allowed for ePrescribing is 10 characters)");
			}
			else
			{
				// Same name rules as the directory branch, applied to the supervising provider's
				// own person record.
				if (string.IsNullOrEmpty(supervisingProvider.Person.FirstName))
					_Errors.Add("Supervising Provider's first name is required");
				if (string.IsNullOrEmpty(supervisingProvider.Person.LastName))
					_Errors.Add("Supervising Provider's last name is required");
				if (!string.IsNullOrEmpty(supervisingProvider.Person.Prefix) && supervisingProvider.Person.Prefix.Length > 10)
					_Errors.Add("Supervising Provider's title is too long (maximum length allowed for ePrescribing is 10 characters)");
				if (!string.IsNullOrEmpty(supervisingProvider.Person.FirstName) && supervisingProvider.Person.FirstName.Length > 35)
					_Errors.Add("Supervising Provider's first name is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProvider.Person.MiddleName) && supervisingProvider.Person.MiddleName.Length > 35)
					_Errors.Add("Supervising Provider's middle name is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProvider.Person.LastName) && supervisingProvider.Person.LastName.Length > 35)
					_Errors.Add("Supervising Provider's last name is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProvider.Person.Suffix) && supervisingProvider.Person.Suffix.Length > 10)
					_Errors.Add("Supervising Provider's suffix is too long (maximum length allowed for ePrescribing is 10 characters)");
			}

			// The address source is chosen in this order: directory address, provider's Address1,
			// service site address, practice main address. Only the first source that qualifies is
			// validated.
			if (supervisingProviderDirectory != null)
			{
				// With a directory entry, its address is mandatory. A null or empty address adds a
				// single message and skips the field checks, and no fallback to other addresses
				// happens in this branch.
				if (supervisingProviderDirectory.Address == null || supervisingProviderDirectory.Address.IsEmpty)
					_Errors.Add("Supervising Provider's address is required");
				else
				{
					// Each required part that is missing adds its own message, so an address with
					// only Address1 filled adds three messages: city, state and zip.
					if (string.IsNullOrEmpty(supervisingProviderDirectory.Address.Address1))
						_Errors.Add("Supervising Provider's address line1 is required");
					if (string.IsNullOrEmpty(supervisingProviderDirectory.Address.City))
						_Errors.Add("Supervising Provider's city is required");
					if (string.IsNullOrEmpty(supervisingProviderDirectory.Address.State))
						_Errors.Add("Supervising Provider's state is required");
					if (string.IsNullOrEmpty(supervisingProviderDirectory.Address.Zip))
						_Errors.Add("Supervising Provider's zip is required");
					if (!string.IsNullOrEmpty(supervisingProviderDirectory.Address.Address1) && supervisingProviderDirectory.Address.Address1.Length > 35)
						_Errors.Add("Supervising Provider line1 of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
					if (!string.IsNullOrEmpty(supervisingProviderDirectory.Address.Address2) && supervisingProviderDirectory.Address.Address2.Length > 35)
						_Errors.Add("Supervising Provider line2 of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
					if (!string.IsNullOrEmpty(supervisingProviderDirectory.Address.City) && supervisingProviderDirectory.Address.City.Length > 35)
						_Errors.Add("Supervising Provider city name of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
					// State is capped at 9 characters, not the 35 used for street and city.
					if (!string.IsNullOrEmpty(supervisingProviderDirectory.Address.State) && supervisingProviderDirectory.Address.State.Length > 9)
						_Errors.Add("Supervising Provider state of the primary address is too long (maximum length allowed for ePrescribing is 9 characters)");
					// Hyphens are removed before the zip is measured. "12345-6789" becomes
					// "123456789", which is 9 characters and passes; "123456-7890" becomes 10
					// characters and fails. Other characters, such as spaces, still count toward
					// the length.
					if (!string.IsNullOrEmpty(supervisingProviderDirectory.Address.Zip) && supervisingProviderDirectory.Address.Zip.Replace("-", "").Length > 9)
						_Errors.Add("Supervising Provider zip of the primary address is too long (maximum length allowed for ePrescribing is 9 numeric characters)");
				}
			}
			else if (supervisingProvider.Person.Address1 != null && !string.IsNullOrEmpty(supervisingProvider.Person.Address1.Address1) && !string.IsNullOrEmpty(supervisingProvider.Person.Address1.City) && !string.IsNullOrEmpty(supervisingProvider.Person.Address1.State) && !string.IsNullOrEmpty(supervisingProvider.Person.Address1.Zip))
			{
				// This branch is taken only when there is no directory entry and the provider's
				// Address1 has line1, city, state and zip all non-empty. If any of those is
				// missing, the service site is tried next and this address is not validated at
				// all.
				if (string.IsNullOrEmpty(supervisingProvider.Person.Address1.Address1))
					_Errors.Add("Supervising Provider's address line1 is required");
				if (string.IsNullOrEmpty(supervisingProvider.Person.Address1.City))
					_Errors.Add("Supervising Provider's city is required");
				if (string.IsNullOrEmpty(supervisingProvider.Person.Address1.State))
					_Errors.Add("Supervising Provider's state is required");
				if (string.IsNullOrEmpty(supervisingProvider.Person.Address1.Zip))
					_Errors.Add("Supervising Provider's zip is required");
				// The length limits match the directory branch: 35 for the lines and city, 9 for
				// state, and 9 for the zip after hyphens are removed.
				if (!string.IsNullOrEmpty(supervisingProvider.Person.Address1.Address1) && supervisingProvider.Person.Address1.Address1.Length > 35)
					_Errors.Add("Supervising Provider line1 of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProvider.Person.Address1.Address2) && supervisingProvider.Person.Address1.Address2.Length > 35)
					_Errors.Add("Supervising Provider line2 of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProvider.Person.Address1.City) && supervisingProvider.Person.Address1.City.Length > 35)
					_Errors.Add("Supervising Provider city name of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(supervisingProvider.Person.Address1.State) && supervisingProvider.Person.Address1.State.Length > 9)
					_Errors.Add("Supervising Provider state of the primary address is too long (maximum length allowed for ePrescribing is 9 characters)");
				if (!string.IsNullOrEmpty(supervisingProvider.Person.Address1.Zip) && supervisingProvider.Person.Address1.Zip.Replace("-", "").Length > 9)
					_Errors.Add("Supervising Provider zip of the primary address is too long (maximum length allowed for ePrescribing is 9 numeric characters)");
			}
			else if (serviceSite != null && serviceSite.Address != null && !string.IsNullOrEmpty(serviceSite.Address.Address1) && !string.IsNullOrEmpty(serviceSite.Address.City) && !string.IsNullOrEmpty(serviceSite.Address.State) && !string.IsNullOrEmpty(serviceSite.Address.Zip))
			{
				// Reached only when the provider's own address is incomplete and the service site
				// has a non-null Address with line1, city, state and zip all filled. The messages
				// name the service site so the user knows which record to fix.
				if (string.IsNullOrEmpty(serviceSite.Address.Address1))
					_Errors.Add("Service Site address line1 is required");
				if (string.IsNullOrEmpty(serviceSite.Address.City))
					_Errors.Add("Service Site city is required");
				if (string.IsNullOrEmpty(serviceSite.Address.State))
					_Errors.Add("Service Site state is required");
				if (string.IsNullOrEmpty(serviceSite.Address.Zip))
					_Errors.Add("Service Site zip is required");
				// Same length limits as the provider address, applied to the service site's
				// address.
				if (!string.IsNullOrEmpty(serviceSite.Address.Address1) && serviceSite.Address.Address1.Length > 35)
					_Errors.Add("Service Site line1 of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(serviceSite.Address.Address2) && serviceSite.Address.Address2.Length > 35)
					_Errors.Add("Service Site line2 of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(serviceSite.Address.City) && serviceSite.Address.City.Length > 35)
					_Errors.Add("Service Site city name of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(serviceSite.Address.State) && serviceSite.Address.State.Length > 9)
					_Errors.Add("Service Site state of the primary address is too long (maximum length allowed for ePrescribing is 9 characters)");
				if (!string.IsNullOrEmpty(serviceSite.Address.Zip) && serviceSite.Address.Zip.Replace("-", "").Length > 9)
					_Errors.Add("Service Site zip of the primary address is too long (maximum length allowed for ePrescribing is 9 numeric characters)");
			}
			else if (practiceSettings != null && practiceSettings.MainAddress != null && !string.IsNullOrEmpty(practiceSettings.MainAddress.Address1) && !string.IsNullOrEmpty(practiceSettings.MainAddress.City) && !string.IsNullOrEmpty(practiceSettings.MainAddress.State) && !string.IsNullOrEmpty(practiceSettings.MainAddress.Zip))
			{
				// Last fallback: the practice's main address, used only when it is non-null and
				// all four required parts are non-empty. Messages name Practice Settings as the
				// source.
				if (string.IsNullOrEmpty(practiceSettings.MainAddress.Address1))
					_Errors.Add("Practice Settings address line1 is required");
				if (string.IsNullOrEmpty(practiceSettings.MainAddress.City))
					_Errors.Add("Practice Settings city is required");
				if (string.IsNullOrEmpty(practiceSettings.MainAddress.State))
					_Errors.Add("Practice Settings state is required");
				if (string.IsNullOrEmpty(practiceSettings.MainAddress.Zip))
					_Errors.Add("Practice Settings zip is required");
				// Same length limits as the other address sources, applied to the practice's main
				// address.
				if (!string.IsNullOrEmpty(practiceSettings.MainAddress.Address1) && practiceSettings.MainAddress.Address1.Length > 35)
					_Errors.Add("Practice Settings line1 of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(practiceSettings.MainAddress.Address2) && practiceSettings.MainAddress.Address2.Length > 35)
					_Errors.Add("Practice Settings line2 of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(practiceSettings.MainAddress.City) && practiceSettings.MainAddress.City.Length > 35)
					_Errors.Add("Practice Settings city name of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
				if (!string.IsNullOrEmpty(practiceSettings.MainAddress.State) && practiceSettings.MainAddress.State.Length > 9)
					_Errors.Add("Practice Settings state of the primary address is too long (maximum length allowed for ePrescribing is 9 characters)");
				if (!string.IsNullOrEmpty(practiceSettings.MainAddress.Zip) && practiceSettings.MainAddress.Zip.Replace("-", "").Length > 9)
					_Errors.Add("Practice Settings zip of the primary address is too long (maximum length allowed for ePrescribing is 9 numeric characters)");
			}
			else
				_Errors.Add("Supervising Provider address is required");

			// If none of the four sources qualified, a single generic "address is required"
			// message has been added instead of per-field messages. The list goes back to the
			// caller in check order, and it is empty when every rule passed.
			return _Errors;
		}
	}
}
