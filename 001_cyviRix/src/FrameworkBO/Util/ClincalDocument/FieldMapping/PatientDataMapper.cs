/*
 * Looks up a patient by uid through PatientFactory and turns its person record into PatientData.
 * The record holds names, addresses, phones, emails and coded demographics. The identifier joins
 * the practice customer number with the patient's ExternalID. Each list builder adds only
 * populated entries, so its list can be empty but is never null. CreatePatientData returns null
 * when the uid is empty or no patient is found.
 */
using FrameworkBO.Util.ClincalDocument.DocumentData;
using FrameworkBO.Util.ClincalDocument.Interface;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Util.ClincalDocument.FieldMapping
{
	public class PatientDataMapper
	{
		private readonly IBuilderHelpers helpers;

		public PatientDataMapper(IBuilderHelpers helpers)
		{
			this.helpers = helpers;
		}

		/// <summary>
		/// Creates an instance of PatientData for a Patient uid.
		/// </summary>
		/// <param name="objectContext">The object context.</param>
		/// <param name="patientUid">The uid of the patient.</param>
		/// <param name="customerNumber">The customer number of the practice.</param>
		public PatientData CreatePatientData(ObjectContext objectContext, Guid patientUid, string customerNumber)
		{
			// This check is repeated in GetPatient, so an empty uid returns null from either
			// method without a lookup.
			if (patientUid == Guid.Empty)
			{
				return null;
			}
			var patient = GetPatient(objectContext, patientUid);
			if (patient == null)
			{
				return null;
			}

			// Gender, marital status, race and ethnicity each pair the ANSICode with the Name. The
			// language code is built from the language's ExternalID alone.
			var patientData = new PatientData
			{
				Id = helpers.Identifier.CreateIdWithCustomerNumber(customerNumber, patient.ExternalID),
				Names = CreateName(patient),
				Address = CreateAddressData(patient),
				PhoneNumbers = CreatePhoneData(objectContext, patient),
				EmailAddresses = CreateEmailData(patient),
				GenderCode = new GenderCode(patient.Person.Gender.ANSICode, patient.Person.Gender.Name),
				MaritalStatus = new MaritalStatus(patient.Person.MaritalStatus.ANSICode, patient.Person.MaritalStatus.Name),
				DOB = patient.Person.Birthdate.Value,
				Race = new RaceCode(patient.Person.PrimaryRace.ANSICode, patient.Person.PrimaryRace.Name),
				LanguageCode = new LanguageCode(patient.Person.Language.ExternalID),
				EthnicGroup = new EthnicGroupCode(patient.Person.PrimaryEthnicity.ANSICode, patient.Person.PrimaryEthnicity.Name)


			};
			return patientData;
		}

		/// <summary>
		/// The primary name is always the first entry, with use "L". An aka name is added with use
		/// "P" only when both the aka first name and aka last name are non-empty. For example, an
		/// aka first name with an empty aka last name gives a one-entry list.
		/// </summary>
		private List<PersonName> CreateName(Patient patient)
		{
			var names = new List<PersonName>();
			var primaryName = new PersonName
			{
				Prefix = patient.Person.Prefix,
				FirstName = patient.Person.FirstName,
				MiddleName = patient.Person.MiddleName,
				LastName = patient.Person.LastName,
				Suffix = patient.Person.Suffix,
				Use = "L"
			};
			names.Add(primaryName);
			if (!string.IsNullOrEmpty(patient.Person.AkaFirstName) && !string.IsNullOrEmpty(patient.Person.AkaLastName))
			{
				var secondaryName = new PersonName
				{
					FirstName = patient.Person.AkaFirstName,
					LastName = patient.Person.AkaLastName,
					Use = "P"
				};
				names.Add(secondaryName);
			}
			return names;
		}

		/// <summary>
		/// Address1 is checked before Address2, and each is added only when its first street line
		/// is non-empty, with use "WP". For example, an empty Address1 with a filled Address2 gives
		/// one entry, taken from Address2.
		/// </summary>
		private List<AddressData> CreateAddressData(Patient patient)
		{
			var addresses = new List<AddressData>();
			if (!string.IsNullOrEmpty(patient.Person.Address1.Address1))
			{

				var address = new AddressData
				{
					StreetAddress1 = patient.Person.Address1.Address1,
					StreetAddress2 = patient.Person.Address1.Address2,
					State = patient.Person.Address1.State,
					Country = patient.Person.Address1.Country,
					ZipCode = patient.Person.Address1.Zip,
					Use = "WP"
				};
				addresses.Add(address);

			}

			if (!string.IsNullOrEmpty(patient.Person.Address2.Address1))
			{
				var address = new AddressData
				{
					StreetAddress1 = patient.Person.Address2.Address1,
					StreetAddress2 = patient.Person.Address2.Address2,
					State = patient.Person.Address2.State,
					Country = patient.Person.Address2.Country,
					ZipCode = patient.Person.Address2.Zip,
					Use = "WP",
				};
				addresses.Add(address);
			}

			return addresses;
		}

		/// <summary>
		/// The four phone slots are checked in order. A slot is added only when it is non-null and
		/// both its number and type are non-empty. Type keeps the raw value, and Use is the result
		/// of mapping that type through helpers.Telecom with the object context.
		/// </summary>
		private List<PhoneData> CreatePhoneData(ObjectContext objectContext, Patient patient)
		{
			var phones = new List<PhoneData>();
			if (patient.Person.Phone1 != null && !string.IsNullOrEmpty(patient.Person.Phone1.PhoneNumber) && !string.IsNullOrEmpty(patient.Person.Phone1.PhoneType))
			{
				var phoneData = new PhoneData
				{
					Number = patient.Person.Phone1.PhoneNumber,
					Type = patient.Person.Phone1.PhoneType,
					Use = helpers.Telecom.MapFromDralanoPhoneType(objectContext, patient.Person.Phone1.PhoneType)
				};
				phones.Add(phoneData);

			}
			if (patient.Person.Phone2 != null && !string.IsNullOrEmpty(patient.Person.Phone2.PhoneNumber) && !string.IsNullOrEmpty(patient.Person.Phone2.PhoneType))
			{
				var phoneData = new PhoneData
				{
					Number = patient.Person.Phone2.PhoneNumber,
					Type = patient.Person.Phone2.PhoneType,
					Use = helpers.Telecom.MapFromDralanoPhoneType(objectContext, patient.Person.Phone2.PhoneType)
				};
				phones.Add(phoneData);
			}
			if (patient.Person.Phone3 != null && !string.IsNullOrEmpty(patient.Person.Phone3.PhoneNumber) && !string.IsNullOrEmpty(patient.Person.Phone3.PhoneType))
			{
				var phoneData = new PhoneData
				{
					Number = patient.Person.Phone3.PhoneNumber,
					Type = patient.Person.Phone3.PhoneType,
					Use = helpers.Telecom.MapFromDralanoPhoneType(objectContext, patient.Person.Phone3.PhoneType)
				};
				phones.Add(phoneData);
			}
			if (patient.Person.Phone4 != null && !string.IsNullOrEmpty(patient.Person.Phone4.PhoneNumber) && !string.IsNullOrEmpty(patient.Person.Phone4.PhoneType))
			{
				var phoneData = new PhoneData
				{
					Number = patient.Person.Phone4.PhoneNumber,
					Type = patient.Person.Phone4.PhoneType,
					Use = helpers.Telecom.MapFromDralanoPhoneType(objectContext, patient.Person.Phone4.PhoneType)
				};
				phones.Add(phoneData);
			}
			return phones;
		}

		/// <summary>
		/// Only null is checked here, so an empty-string email is still added as an entry.
		/// </summary>
		private List<EmailData> CreateEmailData(Patient patient)
		{
			var emails = new List<EmailData>();
			if (patient.Person.Email1 != null)
			{
				var emailData = new EmailData
				{
					Address = patient.Person.Email1
				};
				emails.Add(emailData);
			}
			if (patient.Person.Email2 != null)
			{
				var emailData = new EmailData
				{
					Address = patient.Person.Email2
				};
				emails.Add(emailData);
			}
			return emails;
		}

		/// <summary>
		/// A PatientFactory bound to the given context is created on each call. Its FindObject
		/// result is returned as is, and the caller handles a null.
		/// </summary>
		private Patient GetPatient(ObjectContext objectContext, Guid patientUid)
		{
			if (patientUid == Guid.Empty)
			{
				return null;
			}
			var patientFactory = new PatientFactory(objectContext);
			return patientFactory.FindObject(patientUid);
		}

	}
}
