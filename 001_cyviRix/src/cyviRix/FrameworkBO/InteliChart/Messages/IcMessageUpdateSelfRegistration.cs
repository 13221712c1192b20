/*
 * Copies demographics, address and cell phone data from a self-registration account DTO onto a
 * local person, creating a new patient when none exists, and saves everything in one audited save.
 * ApplySelfRegistrationChanges drives the order: names, birthdate, gender and email first, then
 * address, then phone, then the modification stamp and the ForceUpdate flag on the shared
 * ObjectContext. Most field writes go through ValueIsChanged, so unchanged values are left alone.
 * Any exception turns into a false result instead of propagating.
 */
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    public class IcMessageUpdateSelfRegistration : IIcMessageUpdateSelfRegistration
    {
        private const string AddressHistoryNote = "Premium Portal Self-Registration Demographics Update";

        /// <summary>
        /// Returns false with Guid.Empty when the DTO has no account data. If an exception occurs
        /// after the person is known, the save is not reached and false is returned together with
        /// that person's uid.
        /// </summary>
        public (bool success, Guid patientUid) ApplySelfRegistrationChanges(ObjectContext objectContext, Person localPerson, NewSelfRegistrationDto selfRegistrationDto)
        {
            var patientUid = Guid.Empty;
            try
            {
                var updateDto = selfRegistrationDto.InteliChartAccountDto;
                if (updateDto == null)
                {
                    return (false, patientUid);
                }
                // A newly created person still goes through all the update steps below, which
                // supply fields CreatePatient does not set, such as gender and email.
                if (localPerson is null)
                {
                    localPerson = CreatePatient(objectContext, updateDto);
                }

                patientUid = localPerson.PersonUid;
                ApplyDemographicsUpdate(objectContext, localPerson, updateDto);
                ApplyAddressChanges(objectContext, localPerson, updateDto);
                ApplyPhoneUpdate(objectContext, localPerson, updateDto);
                localPerson.LastModifiedDate = DateTime.Now;
                // Added to the shared context right before the save so that the save call can see
                // it.
                objectContext.ExtendedProperties.Add("ForceUpdate", true);
                // One save covers all pending changes in the context: the person, any new patient,
                // field updates and address history.
                ObjectContextUtil.SaveChangesWithAudit(objectContext, "IcPolling", "Self-Registration demographics update");
                return (true, patientUid);
            }
            catch 
            {
                return (false, patientUid);
            }
        }

        /// <summary>
        /// Numbers are compared by digits only, so '+1 (555) 010-0000' and '15550100000' count as
        /// equal and the stored format is kept. When the digits differ, the incoming text is stored
        /// as given. With no cell-type phone, the number goes into the first empty slot instead.
        /// </summary>
        private void ApplyPhoneUpdate(ObjectContext objectContext, Person localPerson, IcInteliChartAccountDto updateDto)
        {
            var cellPhone = GetCellPhone(localPerson);
            if (cellPhone is null)
            {
                CreateCellPhone(objectContext, localPerson, updateDto.Phone);
            }
            else
            {
                // compare numbers by stripping off the '+' char if it exists
                if (ValueIsChanged(FilterPhoneNumber(cellPhone.PhoneNumber), FilterPhoneNumber(updateDto.Phone)))
                {
                    cellPhone.PhoneNumber = updateDto.Phone;
                }
            }
        }

        /// <summary>
        /// Slots are checked 1 to 4, so the first cell-type phone wins when several exist.
        /// </summary>
        private Phone GetCellPhone(Person person)
        {
            var cellPhoneUid = SystemGuid.PhoneType_Cell;
            if (person.Phone1 != null && person.Phone1.PhoneTypeUid == cellPhoneUid)
            {
                return person.Phone1;
            }
            if (person.Phone2 != null && person.Phone2.PhoneTypeUid == cellPhoneUid)
            {
                return person.Phone2;
            }
            if (person.Phone3 != null && person.Phone3.PhoneTypeUid == cellPhoneUid)
            {
                return person.Phone3;
            }
            if (person.Phone4 != null && person.Phone4.PhoneTypeUid == cellPhoneUid)
            {
                return person.Phone4;
            }
            return null;
        }

        /// <summary>
        /// Returns 0 when no existing slot lacks a number; the caller then writes no cell phone at
        /// all.
        /// </summary>
        private int GetEmptyPhoneSlot(Person person)
        {
            // Find the first local phone number which is empty. Return the integer for the slot (1-4)
            if (person.Phone1 != null && string.IsNullOrWhiteSpace(person.Phone1.PhoneNumber)) return 1;
            if (person.Phone2 != null && string.IsNullOrWhiteSpace(person.Phone2.PhoneNumber)) return 2;
            if (person.Phone3 != null && string.IsNullOrWhiteSpace(person.Phone3.PhoneNumber)) return 3;
            if (person.Phone4 != null && string.IsNullOrWhiteSpace(person.Phone4.PhoneNumber)) return 4;
            return 0;
        }

        /// <summary>
        /// Slot 0 matches no branch, so nothing is written. Otherwise the existing phone object in
        /// that slot is retyped as cell and given the number.
        /// </summary>
        private void CreateCellPhone(ObjectContext oc, Person person, string phoneNumber)
        {
            var emptyPhoneSlot = GetEmptyPhoneSlot(person);
            var cellPhoneType = new ListPhoneTypeFactory(oc).FindFirst("PhoneTypeUid = {0} and Inactive = 0", SystemGuid.PhoneType_Cell);

            if (emptyPhoneSlot == 1)
            {
                person.Phone1.SetPhoneType(cellPhoneType);
                person.Phone1.PhoneNumber = phoneNumber;
            }
            if (emptyPhoneSlot == 2)
            {
                person.Phone2.SetPhoneType(cellPhoneType);
                person.Phone2.PhoneNumber = phoneNumber;
            }
            if (emptyPhoneSlot == 3)
            {
                person.Phone3.SetPhoneType(cellPhoneType);
                person.Phone3.PhoneNumber = phoneNumber;
            }
            if (emptyPhoneSlot == 4)
            {
                person.Phone4.SetPhoneType(cellPhoneType);
                person.Phone4.PhoneNumber = phoneNumber;
            }
        }

        /// <summary>
        /// The birthdate is compared as text: the local date formatted with ToShortDateString in
        /// the current culture, against the incoming string, and a null incoming date leaves it
        /// alone. Gender is looked up again whenever the person has none or its Name differs from
        /// the incoming value, and a blank incoming gender sets it to null.
        /// </summary>
        private void ApplyDemographicsUpdate(ObjectContext objectContext, Person localPerson, IcInteliChartAccountDto updateDto)
        {
            if (ValueIsChanged(localPerson.FirstName, updateDto.FirstName))
            {
                localPerson.FirstName = updateDto.FirstName;
            }
            if (ValueIsChanged(localPerson.LastName, updateDto.LastName))
            {
                localPerson.LastName = updateDto.LastName;
            }
            if (ValueIsChanged(localPerson.MiddleName, updateDto.MiddleName))
            {
                localPerson.MiddleName = updateDto.MiddleName;
            }
            if (updateDto.BirthDate != null && localPerson.Birthdate.ToShortDateString() != updateDto.BirthDate)
            {
                localPerson.Birthdate = new NeoDate(updateDto.BirthDate);
            }
            if (localPerson.Gender is null || ValueIsChanged(localPerson.Gender.Name, updateDto.Gender))
            {
                var listGender = GetListGender(objectContext, updateDto);
                localPerson.Gender = listGender;
            }
            if (ValueIsChanged(localPerson.Email1, updateDto.Email))
            {
                localPerson.Email1 = updateDto.Email;
            }
        }

        private void ApplyAddressChanges(ObjectContext objectContext, Person localPerson, IcInteliChartAccountDto updateDto)
        {
            // A person without an address record has no address fields to update.
            if (localPerson.Address1 == null)
            {
                return;
            }
            // Any number of changed fields produce a single history record, written after all
            // fields are updated.
            var addressModified = false;
            if (ValueIsChanged(localPerson.Address1?.Address1, updateDto.AddressLine1))
            {
                localPerson.Address1.Address1 = updateDto.AddressLine1;
                addressModified = true;
            }
            if (ValueIsChanged(localPerson.Address1?.Address2, updateDto.AddressLine2))
            {
                localPerson.Address1.Address2 = updateDto.AddressLine2;
                addressModified = true;
            }
            if (ValueIsChanged(localPerson.Address1?.City, updateDto.City))
            {
                localPerson.Address1.City = updateDto.City;
                addressModified = true;
            }
            if (ValueIsChanged(localPerson.Address1?.State, updateDto.State))
            {
                localPerson.Address1.State = updateDto.State;
                addressModified = true;
            }
            if (ValueIsChanged(localPerson.Address1?.Zip, updateDto.Zip))
            {
                localPerson.Address1.Zip = updateDto.Zip;
                addressModified = true;
            }
            if (addressModified)
            {
                CreateNewAddressHistory(objectContext, localPerson);
            }
        }

        /// <summary>
        /// Both sides are trimmed and compared case-sensitively, and a populated local value
        /// against a blank incoming one counts as a change. For example, ' Ann ' vs 'Ann' is
        /// unchanged and 'ann' vs 'Ann' is changed. 'Smith' vs '' is changed, so the field is
        /// overwritten with blank, while null vs '  ' is unchanged.
        /// </summary>
        private bool ValueIsChanged(string localValue, string incomingValue)
        {
            if (string.IsNullOrWhiteSpace(localValue) && string.IsNullOrWhiteSpace(incomingValue))
            {
                // both are empty. No change
                return false;
            }
            if (string.IsNullOrWhiteSpace(localValue) || !localValue.Trim().Equals(incomingValue?.Trim()))
            {
                // at least one is populated - the values must match exactly
                return true;
            }
            return false;
        }

        /// <summary>
        /// The record is only created and filled in the context; it is persisted by the later save
        /// in ApplySelfRegistrationChanges.
        /// </summary>
        private void CreateNewAddressHistory(ObjectContext objectContext, Person localPerson)
        {
            var newAddressHistory = new AddressHistoryFactory(objectContext).CreateObject();
            newAddressHistory.NewAddressHistory(localPerson);
            newAddressHistory.Notes = AddressHistoryNote;
        }

        /// <summary>
        /// Blank input becomes the empty string, so two missing numbers compare as unchanged.
        /// </summary>
        private string FilterPhoneNumber(string phoneNumber)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                return string.Empty;
            }
            return Regex.Replace(phoneNumber, "[^0-9]", ""); ; // remove ALL non-numeric chars (i.e. spaces, plus, parens, dashes) from numbers before comparing
        }

        /// <summary>
        /// Only the names and a parseable birthdate are set here. DateTime.TryParse uses the
        /// current culture, and a string it rejects leaves MinValue, so the birthdate stays unset.
        /// </summary>
        private Person CreatePatient(ObjectContext objectContext, IcInteliChartAccountDto updateDto)
        {
            var patient = new PatientFactory(objectContext).CreateObject();
            patient.Person = new PersonFactory(objectContext).CreateObject();
            patient.Person.FirstName = updateDto.FirstName;
            patient.Person.LastName = updateDto.LastName;
            var result = DateTime.MinValue;
            if (!string.IsNullOrEmpty(updateDto.BirthDate))
            {
                DateTime.TryParse(updateDto.BirthDate, out result);
            }
            if (result != DateTime.MinValue)
            {
                patient.Person.Birthdate = result;
            }
            return patient.Person;
        }

        /// <summary>
        /// Uses the first character of the incoming gender as the ANSI code among active genders,
        /// so 'Male' looks up 'M'.
        /// </summary>
        private ListGender GetListGender(ObjectContext objectContext, IcInteliChartAccountDto updateDto)
        {
            if (string.IsNullOrWhiteSpace(updateDto.Gender))
            {
                return null;
            }
            return new ListGenderFactory(objectContext).FindFirst("ANSICode={0} and Inactive = 0", updateDto.Gender.Substring(0, 1));
        }
    }
}
