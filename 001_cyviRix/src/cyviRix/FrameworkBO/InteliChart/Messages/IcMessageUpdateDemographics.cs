/*
 * Applies a demographics update message to a locally stored person: names, birth date, race,
 * ethnicity and language first, then the first incoming address onto the person's Address1, then
 * phones. All edits are staged on one ObjectContext and written by a single audited save at the
 * end of ApplyChanges. Most fields go through ValueIsChanged, which trims values and ignores
 * blank-to-blank differences, so an untouched field is left alone. Race and ethnicity are rebuilt
 * as link rows to active lookup entries matched by name, phones are placed in one of four slots by
 * a type Guid mapped from the incoming usage code, and any address edit adds one address-history
 * record.
 */
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Models;
using cyviRix.FrameworkBO.Security;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    /// <summary>
    /// Holds no instance state apart from the constant note text, so the same instance can process
    /// any number of messages.
    /// </summary>
    public class IcMessageUpdateDemographics : IIcMessageUpdate<DemographicsUpdateDto>
    {
        /// <summary>
        /// Stored as the Notes of every address-history record that CreateNewAddressHistory adds.
        /// </summary>
        private const string AddressHistoryNote = "Premium Portal Demographics Update";

        /// <summary>
        /// Returns true only when every step and the save complete; a null person or DTO returns
        /// false before anything is touched.
        /// </summary>
        public bool ApplyChanges(ObjectContext objectContext, Person localPerson, DemographicsUpdateDto updateDto)
        {
            // Apply demographic updates from InteliChart to the local person
            // For each field we have to check if the value has been updated in InteliChart 
            // If not we do not need to move forward, as we have nothing to update
            try
            {
                if (localPerson == null || updateDto == null)
                {
                    return false;
                }

                // The order matters only in that all three steps must finish before the save, so
                // the address-history object created by the address step is persisted together
                // with the field edits.
                ApplyDemographicsChanges(objectContext, localPerson, updateDto.Demographics);
                ApplyAddressChanges(objectContext, localPerson, updateDto.Addresses);
                ApplyPhoneChanges(objectContext, localPerson, updateDto.Phones);

                // An exception here or in any step above is caught below and turned into false;
                // edits already made to tracked objects are not undone by this method.
                ObjectContextUtil.SaveChangesWithAudit(objectContext, "IcPolling", "Demographics Update");

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A null section leaves every demographic field as it is, including race, ethnicity and
        /// language.
        /// </summary>
        private void ApplyDemographicsChanges(ObjectContext objectContext, Person localPerson, DemographicsUpdateDto.PersonVersion incomingDemographicsChanges)
        {
            if (incomingDemographicsChanges == null)
            {
                return;
            }

            // With ValueIsChanged, an incoming blank name against a stored name counts as a
            // change, so the stored name is replaced with the blank value.
            if (ValueIsChanged(localPerson.FirstName, incomingDemographicsChanges.FirstName))
            {
                localPerson.FirstName = incomingDemographicsChanges.FirstName;
            }

            if (ValueIsChanged(localPerson.LastName, incomingDemographicsChanges.LastName))
            {
                localPerson.LastName = incomingDemographicsChanges.LastName;
            }

            if (ValueIsChanged(localPerson.MiddleName, incomingDemographicsChanges.MiddleName))
            {
                localPerson.MiddleName = incomingDemographicsChanges.MiddleName;
            }

            // A missing birth date means no change; otherwise both dates are compared as
            // short-date text, so only the rendered date, not a time of day, decides whether to
            // overwrite.
            if (incomingDemographicsChanges.BirthDate.HasValue)
            {
                if (localPerson.Birthdate.ToShortDateString() != incomingDemographicsChanges.BirthDate.Value.ToShortDateString())
                {
                    localPerson.Birthdate = (NeoDate)incomingDemographicsChanges.BirthDate;
                }
            }

            ApplyRaceChanges(objectContext, localPerson, incomingDemographicsChanges.Race);

            ApplyEthnicityChanges(objectContext, localPerson, incomingDemographicsChanges.PersonEthnicityList);

            // Compared by language code, not by name; on a change the person's language becomes
            // the active language row whose Code equals the incoming value.
            if (ValueIsChanged(localPerson.Language?.Code, incomingDemographicsChanges.Language))
            {
                ListLanguage localLanguage = GetLanguage(objectContext, incomingDemographicsChanges.Language);
                localPerson.Language = localLanguage;
            }
        }

        private void ApplyAddressChanges(ObjectContext objectContext, Person localPerson, List<DemographicsUpdateDto.AddressVersion> incomingAddresses)
        {
            // Only the first incoming address is used, and only when the person already has an
            // Address1 object to edit; no address object is created here.
            if (incomingAddresses == null || incomingAddresses.Count == 0 || incomingAddresses[0] == null || localPerson.Address1 == null)
            {
                return;
            }

            // Collects whether any of the six fields changed, so at most one history record is
            // written per message.
            bool didMakeChange = false;

            if (ValueIsChanged(localPerson.Address1?.Address1, incomingAddresses[0].AddressLine1))
            {
                localPerson.Address1.Address1 = incomingAddresses[0].AddressLine1;
                didMakeChange = true;
            }

            if (ValueIsChanged(localPerson.Address1?.Address2, incomingAddresses[0].AddressLine2))
            {
                localPerson.Address1.Address2 = incomingAddresses[0].AddressLine2;
                didMakeChange = true;
            }

            if (ValueIsChanged(localPerson.Address1?.City, incomingAddresses[0].City))
            {
                localPerson.Address1.City = incomingAddresses[0].City;
                didMakeChange = true;
            }

            if (ValueIsChanged(localPerson.Address1?.State, incomingAddresses[0].State))
            {
                localPerson.Address1.State = incomingAddresses[0].State;
                didMakeChange = true;
            }

            if (ValueIsChanged(localPerson.Address1?.Zip, incomingAddresses[0].Zip))
            {
                localPerson.Address1.Zip = incomingAddresses[0].Zip;
                didMakeChange = true;
            }

            if (ValueIsChanged(localPerson.Address1?.Country, incomingAddresses[0].Country))
            {
                localPerson.Address1.Country = incomingAddresses[0].Country;
                didMakeChange = true;
            }

            if (didMakeChange)
            {
                CreateNewAddressHistory(objectContext, localPerson);
            }
        }

        /// <summary>
        /// Each incoming phone is matched by mapped type to the first local slot with that type;
        /// unknown usage codes are skipped.
        /// </summary>
        private void ApplyPhoneChanges(ObjectContext objectContext, Person localPerson, List<DemographicsUpdateDto.PhoneVersion> incomingPhones)
        {
            if (incomingPhones == null || incomingPhones.Count == 0)
            {
                return;
            }

            foreach (var updatedPhone in incomingPhones)
            {
                Phone localPhone = null;
                Guid localPhoneTypeGuid = GetDralanoGuidForInteliChartPhoneType(updatedPhone.TelecommunicationUsageCode);

                if (localPhoneTypeGuid == Guid.Empty)
                {
                    continue;
                }
                else
                {
                    localPhone = GetFirstPhoneWithType(localPerson, localPhoneTypeGuid);

                    if (localPhone != null)
                    {
                        if (updatedPhone.IsDeleted == true)
                        {
                            localPhone.Delete();
                        }
                        else
                        {
                            // Numbers are compared as digits only, so "(555) 123-4567" and
                            // "555-123-4567" both become "5551234567" and no update happens; when
                            // they differ, the incoming text is stored as received.
                            string filteredLocalPhone = FilterPhoneNumber(localPhone.PhoneNumber);
                            string filteredUpdatedPhone = FilterPhoneNumber(updatedPhone.Number);

                            if (ValueIsChanged(filteredLocalPhone, filteredUpdatedPhone))
                            {
                                localPhone.PhoneNumber = updatedPhone.Number;
                            }
                        }
                    }
                    else if (updatedPhone.IsDeleted != true)
                    {
                        // Slot numbers follow GetEmptyPhoneSlot: 1 to 4 for the first existing
                        // slot with a blank number.
                        int slot = GetEmptyPhoneSlot(localPerson);

                        if (slot == 0) // 0 = no empty phone numbers, 1 = slot 1, 2 = slot 2, 3 = slot 3, 4 = slot 4
                        {
                            // This return ends the whole loop, so incoming phones after this one
                            // are not processed either.
                            return;
                        }

                        ListPhoneTypeFactory factory = new ListPhoneTypeFactory(objectContext);
                        ListPhoneType phoneType = factory.FindFirst("PhoneTypeUid = {0}", localPhoneTypeGuid);

                        if (phoneType == null)
                        {
                            // Likewise ends processing of all remaining incoming phones when the
                            // mapped type has no lookup row.
                            return;
                        }

                        if (slot == 1)
                        {
                            localPerson.Phone1.SetPhoneType(phoneType);
                            localPerson.Phone1.PhoneNumber = updatedPhone.Number;
                        }
                        if (slot == 2)
                        {
                            localPerson.Phone2.SetPhoneType(phoneType);
                            localPerson.Phone2.PhoneNumber = updatedPhone.Number;
                        }
                        if (slot == 3)
                        {
                            localPerson.Phone3.SetPhoneType(phoneType);
                            localPerson.Phone3.PhoneNumber = updatedPhone.Number;
                        }
                        if (slot == 4)
                        {
                            localPerson.Phone4.SetPhoneType(phoneType);
                            localPerson.Phone4.PhoneNumber = updatedPhone.Number;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null race string leaves races untouched; the incoming value is a comma-separated list
        /// of race names.
        /// </summary>
        private void ApplyRaceChanges(ObjectContext objectContext, Person localPerson, string sourceRace)
        {
            if (sourceRace == null)
            {
                return;
            }

            bool racesChanged = false;
            // Names in this list are compared in lower case when deciding which current races to
            // keep; current races outside it are always kept.
            List<string> excludedRaces = new List<string>() {"declined to specify", "not provided", "white", "black or african american", "native hawaiian or other pacific islander", "asian", "american indian or alaska native"};

            // Apply race changes to the local person based on data coming from the Ic message
            string currentRaceString = GetCurrentRacesString(localPerson);
            // An empty current string splits into one empty entry, so a person with no races and
            // an incoming "Asian" compares counts 1 and 1 and then finds "Asian" missing, which
            // marks a change.
            List<string> currentRaces = new List<string>(currentRaceString.Split(','));
            // Split does not trim, so "Asian, White" yields " White" with a leading space, which
            // will not equal a stored "White".
            List<string> sourceRaces = new List<string>(sourceRace.Split(','));

            // Different counts, or any incoming name absent from the current list, mean a change;
            // the comparison is exact and case-sensitive.
            if (currentRaces.Count != sourceRaces.Count)
            {
                racesChanged = true;
            }
            else
            {
                foreach (string race in sourceRaces)
                {
                    if (!currentRaces.Contains(race))
                    {
                        racesChanged = true;
                    }
                }
            }

            if (!racesChanged)
            {
                return;
            }

            // Appending each current race outside the excluded list to sourceRaces keeps it: it
            // can never reach the deletion loop and is re-linked in the add loop.
            foreach (string race in currentRaces)
            {
                if (!excludedRaces.Contains(race.ToLower()))
                {
                    sourceRaces.Add(race);
                }
            }

            // Remove races that don't appear in the source races list 
            foreach (string race in currentRaces)
            {
                // Deletion applies only to a current race missing from sourceRaces whose exact
                // spelling is not in excludedRaces, and only if an active lookup row with that
                // name exists.
                if (!sourceRaces.Contains(race) && !excludedRaces.Contains(race))
                {
                    ListRaceFactory raceFactory = new ListRaceFactory(objectContext);
                    ListRace localRace = raceFactory.FindFirst("Name = {0} and Inactive = 0", race);

                    if (localRace != null)
                    {
                        RelPersonRace relPersonRace = localPerson.RelPersonRacePerson.FindFirst("RaceUid = {0}", localRace.RaceUid);

                        if (relPersonRace != null)
                        {
                            relPersonRace.Delete();
                        }
                    }
                }
            }

            // Add new races
            foreach (string race in sourceRaces)
            {
                ListRaceFactory raceFactory = new ListRaceFactory(objectContext);
                ListRace localRace = raceFactory.FindFirst("Name = {0} and Inactive = 0", race);

                if (localRace != null)
                {
                    SetRelPersonRace(objectContext, localPerson, localRace);
                }
            }
        }

        /// <summary>
        /// A null list leaves ethnicities unchanged; an empty list compares as an empty string and,
        /// when the person has ethnicities, clears them all.
        /// </summary>
        private void ApplyEthnicityChanges(ObjectContext objectContext, Person person, List<DemographicsUpdateDto.PersonEthnicityVersion> incomingEthnicities)
        {
            if (incomingEthnicities == null)
            {
                return;
            }

            bool ethnicitiesChanged = false;

            // Adding and Modifying Ethnicities
            string currentPersonEthnicityString = 
                string.Join(",", person.RelPersonEthnicityPerson.Select(x => x.Ethnicity.Name).Where(x => !String.IsNullOrWhiteSpace(x)));
            string incomingPersonEthnicityString = string.Join(",", incomingEthnicities.Select(x => x.Description).Where(x => !string.IsNullOrWhiteSpace(x)));

            // The joined strings are order-sensitive, so "A,B" stored against "B,A" incoming
            // counts as a change and rewrites the display order.
            if (ValueIsChanged(currentPersonEthnicityString, incomingPersonEthnicityString))
            {
                ethnicitiesChanged = true;
            }

            if (!ethnicitiesChanged)
            {
                return;
            }

            string[] incomingEthnicityNames = incomingPersonEthnicityString.Split(',');
            // Copy of the current link rows; each row matched below is removed from it, and
            // whatever remains at the end is deleted.
            var personEthnicities = new List<RelPersonEthnicity>();

            foreach (var relPersonEthnicity in person.RelPersonEthnicityPerson)
            {
                personEthnicities.Add(relPersonEthnicity);
            }

            // Numbers start at 1 and follow the incoming order; names with no active lookup row
            // are skipped and use no number.
            int displayOrder = 0;
            foreach (string incomingEthnicityName in incomingEthnicityNames)
            {
                ListEthnicity ethnicity = GetEthnicity(objectContext, incomingEthnicityName);

                if (ethnicity == null)
                {
                    continue;
                }

                // Existing links are reused by EthnicityUid so a kept ethnicity keeps its row and
                // only gets a new display order and timestamp.
                var relPersonEthnicity = personEthnicities.FirstOrDefault(x => x.EthnicityUid == ethnicity.EthnicityUid);

                if (relPersonEthnicity != null)
                {
                    personEthnicities.Remove(relPersonEthnicity);
                }
                else
                {
                    // Adding a new group
                    relPersonEthnicity = objectContext.CreateObject<RelPersonEthnicity>();
                }

                relPersonEthnicity.Ethnicity = ethnicity;
                relPersonEthnicity.Person = person;
                relPersonEthnicity.DisplayOrder = ++displayOrder;
                relPersonEthnicity.LastModifiedDate = DateTime.UtcNow;
            }

            foreach (var personEthnicityThatHasBeenRemoved in personEthnicities)
            {
                personEthnicityThatHasBeenRemoved.Delete();
            }
        }

        /// <summary>
        /// Reuses the person's link for this race if one exists, otherwise creates one, and makes
        /// it first in display order.
        /// </summary>
        protected void SetRelPersonRace(ObjectContext objectContext, Person person, ListRace race)
        {
            var relPersonRace = person.RelPersonRacePerson.FindFirst("RaceUid = {0}", race.RaceUid) ?? new RelPersonRaceFactory(objectContext).CreateObject();

            relPersonRace.Person = person;
            relPersonRace.Race = race;
            // The race just set gets 0 and the other links are renumbered 1, 2, ... in their
            // previous display order, so each call pushes earlier links down by one.
            relPersonRace.DisplayOrder = 0;
            relPersonRace.LastModifiedDate = DateTime.UtcNow;

            int i = 1;
            foreach (RelPersonRace race1 in person.RelPersonRacePerson.GetSortedList("DisplayOrder", SortDirection.Ascending))
            {
                if (race1.RelPersonRaceUid != relPersonRace.RelPersonRaceUid)
                {
                    race1.DisplayOrder = i++;
                }
            }
        }

        /// <summary>
        /// Joins the linked race names with commas and no trailing comma; a person with no links
        /// gives an empty string.
        /// </summary>
        private string GetCurrentRacesString(Person localPerson)
        {
            string currentRaceString = "";

            for (int i = 0; i < localPerson.RelPersonRacePerson.Count; i++)
            {
                currentRaceString +=
                    localPerson.RelPersonRacePerson[i]?.Race.Name + (i == localPerson.RelPersonRacePerson.Count - 1 ? "" : ",");
            }

            return currentRaceString;
        }

        /// <summary>
        /// Both values blank gives false; a blank local value with a non-blank incoming one gives
        /// true; otherwise trimmed values are compared case-sensitively, so "Ann" against " Ann "
        /// is unchanged while "Ann" against null is a change.
        /// </summary>
        private bool ValueIsChanged(string localValue, string incomingValue)
        {
            if (string.IsNullOrWhiteSpace(localValue) && string.IsNullOrWhiteSpace(incomingValue))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(localValue) || !localValue.Trim().Equals(incomingValue?.Trim()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches only active ethnicity rows by exact name.
        /// </summary>
        private ListEthnicity GetEthnicity(ObjectContext oc, string name)
        {
            ListEthnicityFactory factory = new ListEthnicityFactory(oc);
            return factory.FindFirst("Name = {0} and Inactive = 0", name);
        }

        /// <summary>
        /// Looks up an active language by its Code, not its name, despite the parameter name.
        /// </summary>
        private ListLanguage GetLanguage(ObjectContext oc, string name)
        {
            ListLanguageFactory factory = new ListLanguageFactory(oc);
            return factory.FindFirst("Code = {0} and Inactive = 0", name);
        }

        /// <summary>
        /// Slots are checked in order 1 to 4, so when two slots share a type only the
        /// lower-numbered one is ever updated or deleted.
        /// </summary>
        private Phone GetFirstPhoneWithType(Person localPerson, Guid phoneTypeGuid)
        {
            if (phoneTypeGuid == Guid.Empty)
            {
                return null;
            }

            if (localPerson.Phone1?.PhoneTypeUid == phoneTypeGuid) return localPerson.Phone1;
            if (localPerson.Phone2?.PhoneTypeUid == phoneTypeGuid) return localPerson.Phone2;
            if (localPerson.Phone3?.PhoneTypeUid == phoneTypeGuid) return localPerson.Phone3;
            if (localPerson.Phone4?.PhoneTypeUid == phoneTypeGuid) return localPerson.Phone4;

            return null;
        }

        /// <summary>
        /// Only the exact, case-sensitive codes PRN, WPN and MPN map to home, work and cell;
        /// anything else returns Guid.Empty, which makes the caller skip that phone.
        /// </summary>
        private Guid GetDralanoGuidForInteliChartPhoneType(string incomingPhoneType)
        {
            if (String.IsNullOrWhiteSpace(incomingPhoneType))
            {
                return Guid.Empty;
            }

            if (incomingPhoneType.Equals("PRN")) return SystemGuid.PhoneType_Home;
            if (incomingPhoneType.Equals("WPN")) return SystemGuid.PhoneType_Work;
            if (incomingPhoneType.Equals("MPN")) return SystemGuid.PhoneType_Cell;

            return Guid.Empty;
        }

        /// <summary>
        /// Keeps only the digits 0 to 9; a null or blank number becomes an empty string, which
        /// ValueIsChanged treats as blank.
        /// </summary>
        private string FilterPhoneNumber(string phoneNumber)
        {
            if (String.IsNullOrWhiteSpace(phoneNumber))
            {
                return "";
            }

            return Regex.Replace(phoneNumber, "[^0-9]", "");
        }

        /// <summary>
        /// Returns 1 to 4 for the first existing slot whose number is null, empty or whitespace, or
        /// 0 when no existing slot is free.
        /// </summary>
        private int GetEmptyPhoneSlot(Person person)
        {
            if (person.Phone1 != null && String.IsNullOrWhiteSpace(person.Phone1.PhoneNumber)) return 1;
            if (person.Phone2 != null && String.IsNullOrWhiteSpace(person.Phone2.PhoneNumber)) return 2;
            if (person.Phone3 != null && String.IsNullOrWhiteSpace(person.Phone3.PhoneNumber)) return 3;
            if (person.Phone4 != null && String.IsNullOrWhiteSpace(person.Phone4.PhoneNumber)) return 4;

            return 0;
        }

        /// <summary>
        /// The new record is filled from the person's current state by NewAddressHistory, so it
        /// must be called after the address fields were updated, and it is saved with the rest of
        /// the message.
        /// </summary>
        private void CreateNewAddressHistory(ObjectContext objectContext, Person localPerson)
        {
            AddressHistoryFactory factory = new AddressHistoryFactory(objectContext);
            var addressHistory = factory.CreateObject();

            addressHistory.NewAddressHistory(localPerson);
            addressHistory.Notes = AddressHistoryNote;
        }
    }
}
