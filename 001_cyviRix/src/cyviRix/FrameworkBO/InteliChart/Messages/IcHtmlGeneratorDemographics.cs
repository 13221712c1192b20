/*
 * Compares a stored Person against an incoming demographics update and reports the differences as
 * HTML. GenerateHtml creates one IcHtmlGenerationDetails that every step shares. Each change row
 * bumps its row count, and unmatched phone types or phones with no free slot are added to its
 * Errors list. ProcessChanges appends rows in a fixed order: name, birth date, race, ethnicity and
 * language first, then the first address, then each phone. GenerateHtml then places the error
 * table ahead of the change table. The language lookup needs the ObjectContext, so callers must
 * use the overload that takes one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    public class IcHtmlGeneratorDemographics : IcHtmlGeneratorBase, IIcHtmlGenerator<DemographicsUpdateDto>
    {
		public IcGenerateHtmlResults GenerateHtml(ObjectContext objectContext, Person localPerson, DemographicsUpdateDto updateDto)
        {
			var htmlGenerationDetails = new IcHtmlGenerationDetails();

			// When either input is null, nothing is compared, and the result carries only the
			// fresh details' IsSuccess with no HTML.
			if (localPerson == null || updateDto == null)
            {
				return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess);
            } 

			string changesString = ProcessChanges(objectContext, localPerson, updateDto, htmlGenerationDetails);
			// If no rows were produced but IsSuccess is false, HTML is still built, so any error
			// table reaches the caller.
			if (string.IsNullOrWhiteSpace(changesString) && htmlGenerationDetails.IsSuccess)
			{
				return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess);
			}

			var html = new StringBuilder("");
			// Each helper returns "" when it has nothing to show, so the output may hold only
			// errors, only changes, or both.
			html.Append(CreateErrorTableHtml(htmlGenerationDetails));
			html.Append(CreateChangesTableHtml(changesString));


			return new IcGenerateHtmlResults(
				htmlGenerationDetails.IsSuccess, 
				html.ToString(),
				htmlGenerationDetails.GeneratedRowCount);
		}

		/// <summary>
		/// This implementation doesn't work. It requires an objectContext to create objects when trying to save addresses
		/// </summary>
		/// <param name="localPerson"></param>
		/// <param name="updateDto"></param>
		/// <returns></returns>
		public IcGenerateHtmlResults GenerateHtml(Person localPerson, DemographicsUpdateDto updateDto)
		{
			// This overload always reports failure with no HTML; the ObjectContext overload does
			// the real work.
			return new IcGenerateHtmlResults(isSuccess: false);
		}

		private string ProcessChanges(
			ObjectContext objectContext,
			Person localPerson,
			DemographicsUpdateDto updateDto,
			IcHtmlGenerationDetails htmlGenerationDetails)

		{
            var result = new StringBuilder("");
			// The append order here sets the row order seen in the final table.
			result.Append(ProcessDemographicsChanges(objectContext, localPerson, updateDto.Demographics, htmlGenerationDetails));
			result.Append(ProcessAddressChanges(localPerson, updateDto.Addresses, htmlGenerationDetails));
			result.Append(ProcessPhoneChanges(localPerson, updateDto.Phones, htmlGenerationDetails));

			return result.ToString();
		}

		private string ProcessDemographicsChanges(
			ObjectContext objectContext,
			Person localPerson,
			DemographicsUpdateDto.PersonVersion incomingDemographicsChanges,
			IcHtmlGenerationDetails htmlGenerationDetails)
		{
			// A null demographics section means no name, birth date, race, ethnicity or language
			// rows.
			if (incomingDemographicsChanges == null)
            {
				return string.Empty;
            }
			var result = new StringBuilder("");

			// Under ValueIsChanged, a blank incoming name against a stored one counts as a change.
			// For example, local "Ann" against incoming null gives the row Ann → blank.
			if (ValueIsChanged(localPerson.FirstName, incomingDemographicsChanges.FirstName))
			{
				result.Append(CreateChangedItemHtml("First Name", localPerson.FirstName, incomingDemographicsChanges.FirstName, htmlGenerationDetails));
			}

			if (ValueIsChanged(localPerson.LastName, incomingDemographicsChanges.LastName))
			{
				result.Append(CreateChangedItemHtml("Last Name", localPerson.LastName, incomingDemographicsChanges.LastName, htmlGenerationDetails));
			}

			if (ValueIsChanged(localPerson.MiddleName, incomingDemographicsChanges.MiddleName))
			{
				result.Append(CreateChangedItemHtml("Middle Name", localPerson.MiddleName, incomingDemographicsChanges.MiddleName, htmlGenerationDetails));
			}

			// Birth date is compared only when one is sent. Comparing short date strings ignores
			// any time of day, so 1/2/1990 09:00 against 1/2/1990 00:00 gives no row.
			if (incomingDemographicsChanges.BirthDate.HasValue)
            {
				if (localPerson.Birthdate.ToShortDateString() != incomingDemographicsChanges.BirthDate.Value.ToShortDateString())
				{
					result.Append(CreateChangedItemHtml("Birth Date", localPerson.Birthdate.ToShortDateString(), incomingDemographicsChanges.BirthDate.Value.ToShortDateString(), htmlGenerationDetails));
				}
				
            }
			
			// Race
			result.Append(ProcessRaceChanges(localPerson, incomingDemographicsChanges.Race, htmlGenerationDetails));

			// Ethnicity
			result.Append(ProcessEthnicityChanges(localPerson, incomingDemographicsChanges.PersonEthnicityList, htmlGenerationDetails));

			// Language
			var localLanguageCode = localPerson.Language?.Code ?? "";
			// Codes are compared, but the row shows names. The incoming name comes from the first
			// active language with that code, and shows blank when none matches.
			if (ValueIsChanged(localLanguageCode, incomingDemographicsChanges.Language))
			{
				var incomingLanguage = new ListLanguageFactory(objectContext).FindFirst("Code = {0} and Inactive = 0", incomingDemographicsChanges.Language);
				result.Append(CreateChangedItemHtml("Language", localPerson.Language?.Name ?? "", incomingLanguage?.Name ?? "", htmlGenerationDetails));
			}

			return result.ToString();
		}

		private string ProcessRaceChanges(
			Person localPerson, 
			string sourceRace,
			IcHtmlGenerationDetails htmlGenerationDetails)
		{
			var isRaceChanged = false;

			var allCurrentRaces = GetCurrentRacesString(localPerson);

			// localRaces is built before the null check because the local string is also shown in
			// the row later.
			var localRaces = new List<string>(allCurrentRaces.Split(','));
			// A null sourceRace means no race was sent, so no row is made. Both lists come from comma splits, so an empty string
			// gives one empty entry and "A,B" matches "B,A".
			if (sourceRace == null)
			{
				return "";
			}
			var incomingRaces = new List<string>(sourceRace.Split(','));

			// Different counts are always a change. With equal counts, each incoming entry must
			// appear exactly, untrimmed, in the local list; so "A, B" against "A,B" is a change
			// because " B" is not found.
			if (localRaces.Count != incomingRaces.Count)
            {
				isRaceChanged = true;
            } 
			else
            {
				foreach (var incomingRace in incomingRaces)
                {
					if (!localRaces.Contains(incomingRace))
						isRaceChanged = true;
                }
            }

			if (!isRaceChanged)
            {
				return "";
            }

			// The row shows both full comma-joined strings, not the individual entries that
			// differ.
			var raceHtml = CreateChangedItemHtml("Race", allCurrentRaces, sourceRace, htmlGenerationDetails);

			return raceHtml;
		}

		private string ProcessAddressChanges(
			Person localPerson,
			List<DemographicsUpdateDto.AddressVersion> incomingAddresses,
			IcHtmlGenerationDetails htmlGenerationDetails)
		{
			// Only the first incoming address is compared, and only against the person's Address1.
			if (incomingAddresses == null || incomingAddresses.Count == 0 || incomingAddresses[0] == null)
            {
				return string.Empty;
            }

			var result = new StringBuilder("");

			if (ValueIsChanged(localPerson.Address1?.Address1, incomingAddresses[0].AddressLine1))
            {
				// A null Address1 or blank stored line shows as an empty From cell. The same
				// pattern repeats for each address field below.
				var address1 = !string.IsNullOrWhiteSpace(localPerson.Address1?.Address1) ? localPerson.Address1.Address1 : "";
				result.Append(CreateChangedItemHtml("Primary Address Address1", address1, incomingAddresses[0].AddressLine1, htmlGenerationDetails));
			}

			if (ValueIsChanged(localPerson.Address1?.Address2, incomingAddresses[0].AddressLine2))
			{
				var address2 = !string.IsNullOrWhiteSpace(localPerson.Address1?.Address2) ? localPerson.Address1.Address2 : "";
				result.Append(CreateChangedItemHtml("Primary Address Address2", address2, incomingAddresses[0].AddressLine2, htmlGenerationDetails));
			}

			if (ValueIsChanged(localPerson.Address1?.City, incomingAddresses[0].City))
			{
				var address1 = !string.IsNullOrWhiteSpace(localPerson.Address1?.City) ? localPerson.Address1.City : "";
				result.Append(CreateChangedItemHtml("City", address1, incomingAddresses[0].City, htmlGenerationDetails));
			}

			if (ValueIsChanged(localPerson.Address1?.State, incomingAddresses[0].State))
			{
				var state = !string.IsNullOrWhiteSpace(localPerson.Address1?.State) ? localPerson.Address1.State : "";
				result.Append(CreateChangedItemHtml("State", state, incomingAddresses[0].State, htmlGenerationDetails));
			}

			if (ValueIsChanged(localPerson.Address1?.Zip, incomingAddresses[0].Zip))
			{
				var zip = !string.IsNullOrWhiteSpace(localPerson.Address1?.Zip) ? localPerson.Address1.Zip : "";
				result.Append(CreateChangedItemHtml("Zip", zip, incomingAddresses[0].Zip, htmlGenerationDetails));
			}


			if (ValueIsChanged(localPerson.Address1?.Country, incomingAddresses[0].Country))
			{
				var country = !string.IsNullOrWhiteSpace(localPerson.Address1?.Country) ? localPerson.Address1.Country : "";
				result.Append(CreateChangedItemHtml("Country", country, incomingAddresses[0].Country, htmlGenerationDetails));
			}

			return result.ToString();
		}

		private string ProcessPhoneChanges(			
			Person localPerson,
			List<DemographicsUpdateDto.PhoneVersion> incomingPhones,
			IcHtmlGenerationDetails htmlGenerationDetails)
		{
			if (incomingPhones == null || incomingPhones.Count == 0)
			{
				return string.Empty;
			}

			var result = new StringBuilder("");
			// Each incoming phone is handled on its own, so one request can yield several rows and
			// several errors.
			foreach (var incomingPhone in incomingPhones)
			{
				Phone localPhone = null;

				var dralanoPhoneTypeGuid = GetDralanoGuidForInteliChartPhoneType(incomingPhone.TelecommunicationUsageCode);
				// A usage code that maps to no phone type gets an error and no row, and the phone
				// is not compared.
				if (dralanoPhoneTypeGuid == Guid.Empty)
				{
					var errorMessage = $"Could not find phone type that matched value {incomingPhone.TelecommunicationUsageCode} for new phone number {incomingPhone.Number}";
					htmlGenerationDetails.Errors.Add(errorMessage);
				} 
				else
                {
					var phoneTypeString = GetPhoneTypeString(dralanoPhoneTypeGuid);
					// Only the first local slot with that type is compared, so a second phone of
					// the same type is never matched.
					localPhone = GetFirstPhoneWithType(localPerson, dralanoPhoneTypeGuid);

					// If the phone exists already, compare the values to see if they have changed
					if (localPhone != null)
					{
						// A delete request produces a row only when a local phone of that type
						// exists; otherwise it produces no row.
						if (incomingPhone.IsDeleted == true)
						{
							result.Append(CreateChangedItemHtml($"Deleted {phoneTypeString}", localPhone.PhoneNumber, "", htmlGenerationDetails));
						}
						else
						{
							// Only digits are compared, so "(555) 010-1234" and "555.010.1234" are
							// equal, while the row still shows the numbers as stored and as sent.
							var cleanedLocalPhoneNumber = FilterPhoneNumber(localPhone.PhoneNumber);
							var cleanedIncomingPhoneNumber = FilterPhoneNumber(incomingPhone.Number);

							if (ValueIsChanged(cleanedLocalPhoneNumber, cleanedIncomingPhoneNumber))
							{
								result.Append(CreateChangedItemHtml(phoneTypeString, localPhone.PhoneNumber, incomingPhone.Number, htmlGenerationDetails));
							}
						}

					}
					// No phone number exists for given type yet, so add it if there is an empty phone place
					else if (incomingPhone.IsDeleted != true)
					{
						// Inserting needs a free slot among the four phone fields; without one, an
						// error is recorded and no row is made.
						if (!HasEmptyPhoneSlot(localPerson))
						{
							// We don't save it, and log an error
							var errorMessage = $"Cannot add new phone with type {phoneTypeString} and number {incomingPhone.Number} because the patient has no phones with the given type and no empty phone numbers";
							htmlGenerationDetails.Errors.Add(errorMessage);
						}
						else
                        {
							result.Append(CreateChangedItemHtml($"Inserted {phoneTypeString}", "", incomingPhone.Number, htmlGenerationDetails));
						}

					}
				}
				
			}
		
			return result.ToString();

		}

		private string ProcessEthnicityChanges(
			Person localPerson,
			List<DemographicsUpdateDto.PersonEthnicityVersion> incomingEthnicities,
			IcHtmlGenerationDetails htmlGenerationDetails)
		{
			var isEthnicityChanged = false;
			// A null incomingEthnicities means no list was sent, so no row is made. Blank descriptions are dropped, and the joined
			// strings are compared in order, so a different order counts as a change.
			if (incomingEthnicities == null)
			{
				return "";
			}
			var incomingEtnicitiesString = string.Join(",", incomingEthnicities.Select(x => x.Description).Where(x => !string.IsNullOrWhiteSpace(x)));
			var currentEthnicities = GetCurrentEthnicitiesString(localPerson);

			// Both sides are comma-joined name lists here. A blank list on either side against a
			// non-blank one counts as a change.
			if (ValueIsChanged(incomingEtnicitiesString, currentEthnicities))
            {
				isEthnicityChanged = true;
            }

			if (!isEthnicityChanged)
            {
				return "";
            }

			// The row shows the current names as From and the incoming descriptions as To.
			return CreateChangedItemHtml("Ethnicity", currentEthnicities, incomingEtnicitiesString, htmlGenerationDetails);
		}

		private string ProcessEmailChanges(
			Person localPerson,
			List<DemographicsUpdateDto.EmailVersion> incomingEmails)
		{
			return string.Empty;
		}

		private string GetCurrentRacesString(Person localPerson)
        {
			var allCurrentRaces = "";
			// Names are joined with commas in relation order, with no trailing comma. For example,
			// two races give "White,Asian", and a person with none gives "".
			for (var i = 0; i < localPerson.RelPersonRacePerson.Count; i++)
			{
				allCurrentRaces += localPerson.RelPersonRacePerson[i]?.Race.Name + (i == localPerson.RelPersonRacePerson.Count - 1 ? "" : ",");
			}

			return allCurrentRaces;
        }

		private string GetCurrentEthnicitiesString(Person localPerson)
        {
			// Blank ethnicity names are dropped before joining, just as blank incoming
			// descriptions are, so both sides are filtered alike.
			var currentEthnicities = string.Join(
				",", 
				localPerson.RelPersonEthnicityPerson.Select(x => x.Ethnicity.Name).Where(x => !string.IsNullOrWhiteSpace(x)));
			
			
			return currentEthnicities;
        }

		private Phone GetFirstPhoneWithType(Person localPerson, Guid phoneTypeGuid)
		{
			if (phoneTypeGuid == Guid.Empty)
			{
				return null;
			}
			// Slots are checked from Phone1 to Phone4, and the first one whose type matches wins.
			if (localPerson.Phone1?.PhoneTypeUid == phoneTypeGuid)
			{
				return localPerson.Phone1;
			}
			if (localPerson.Phone2?.PhoneTypeUid == phoneTypeGuid)
			{
				return localPerson.Phone2;
			}
			if (localPerson.Phone3?.PhoneTypeUid == phoneTypeGuid)
			{
				return localPerson.Phone3;
			}
			if (localPerson.Phone4?.PhoneTypeUid == phoneTypeGuid)
			{
				return localPerson.Phone4;
			}

			return null;
		}

		private string GetPhoneTypeString(Guid phoneTypeGuid)
        {
			// Any type other than home, work or cell gets the generic "Phone" label.
			if (phoneTypeGuid == SystemGuid.PhoneType_Home)
			{
				return "Home Phone";
			}
			else if (phoneTypeGuid == SystemGuid.PhoneType_Work)
			{
				return "Work Phone";
			}
			else if (phoneTypeGuid == SystemGuid.PhoneType_Cell)
			{
				return "Cell Phone";
			}
			else
			{
				return "Phone";
			}
		}

		private Guid GetDralanoGuidForInteliChartPhoneType(string incomingPhoneType)
		{
			// A blank code maps to Guid.Empty, which ProcessPhoneChanges reports as an unmatched
			// phone type.
			if (string.IsNullOrWhiteSpace(incomingPhoneType))
			{
				return Guid.Empty;
			}

			// The match is exact and case-sensitive, so lowercase codes fall through to
			// Guid.Empty.
			if (incomingPhoneType.Equals("PRN"))
			{
				// Primary
				return SystemGuid.PhoneType_Home;
			}
			else if (incomingPhoneType.Equals("WPN"))
			{
				// Work
				return SystemGuid.PhoneType_Work;
			}
			else if (incomingPhoneType.Equals("MPN"))
			{
				// Mobile
				return SystemGuid.PhoneType_Cell;
			}
			else
			{
				// N/A
				return Guid.Empty;
			}
		}

		private String FilterPhoneNumber(String phoneNumber)
        {
			if (string.IsNullOrWhiteSpace(phoneNumber))
            {
				return "";
            }

			// Every non-digit character is removed; for example, "+1 (555) 010-0000" becomes
			// "15550100000".
			return System.Text.RegularExpressions.Regex.Replace(phoneNumber, "[^0-9]", "");
		}

		private bool HasEmptyPhoneSlot(Person person)
        {
			// A slot counts as empty when the phone object is null or its number is blank.
			if (string.IsNullOrWhiteSpace(person.Phone1?.PhoneNumber)
					|| string.IsNullOrWhiteSpace(person.Phone2?.PhoneNumber)
					|| string.IsNullOrWhiteSpace(person.Phone3?.PhoneNumber)
					|| string.IsNullOrWhiteSpace(person.Phone4?.PhoneNumber))
			{
				return true;
			}

			return false;
		}
	}
}
