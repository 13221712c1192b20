/*
 * Holds one patient's editable demographics for a survey. The constructor loads them from the
 * Person record, the patient's pharmacies and current employers. SetStage then overlays any
 * answers already pending in an open demographics survey message. Save writes the whole record as
 * XML onto that message, creating the message, its survey row and its routing entry when they are
 * absent. Changes are tracked with modified flags: property setters raise them, the constructor
 * clears them after loading, and Save returns early when nothing changed and no message is open.
 * The static phone helpers only reshape digit strings and touch no state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security;
using System.Xml;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Util.Survey
{
	/// <summary>
	/// Marked Serializable, so for binary serialization to succeed every member it holds, including
	/// the address, phone, pharmacy and employer records, must also be serializable.
	/// </summary>
	[Serializable]
	public class DemographicsRec
	{
		/// <summary>
		/// Covers only the scalar properties plus any change passed up from pharmacy and employer
		/// records. The address and phone records keep their own flags, which Save folds in.
		/// </summary>
		protected bool modified;
		private string prefix;
		private string firstName;
		private string middleName;
		private string lastName;
		private string suffix;
		private string akaFirstName;
		private string akaLastName;
		private Guid genderUid;
		private DateTime birthdate;
		private Guid maritalStatusUid;
		private Guid raceUid;
		private bool hispanic;
		private Guid ethnicityUid;
		private Guid languageUid;
		private Guid dominantHandUid;
		private string socialSecurityNumber;
		private string email1;
		private string email2;
		private string driverLicenseNumber;
		private string driverLicenseState;

		/// <summary>
		/// Read-only outside the class. It is reset only at the end of the constructor and
		/// recomputed by Save.
		/// </summary>
		public bool Modified
		{
			get { return modified; }
		}
		public string Prefix
		{
			get { return prefix; }
			// Same pattern for every string property: null, empty or whitespace-only input is
			// stored as null, so "" and "   " both count as no value. Other text is stored
			// untrimmed, so "Ann " stays "Ann ". The flag is raised only when the normalized value
			// differs from the stored one.
			set
			{
				if (value == null || value.TrimEnd() == "") value = null;
				if (prefix != value) modified = true;
				prefix = value;
			}
		}
		public string FirstName
		{
			get { return firstName; }
			set
			{
				if (value == null || value.TrimEnd() == "") value = null;
				if (firstName != value) modified = true;
				firstName = value;
			}
		}
		public string MiddleName
		{
			get { return middleName; }
			set
			{
				if (value == null || value.TrimEnd() == "") value = null;
				if (middleName != value) modified = true;
				middleName = value;
			}
		}
		public string LastName
		{
			get { return lastName; }
			set
			{
				if (value == null || value.TrimEnd() == "") value = null;
				if (lastName != value) modified = true;
				lastName = value;
			}
		}
		public string Suffix
		{
			get { return suffix; }
			set
			{
				if (value == null || value.TrimEnd() == "") value = null;
				if (suffix != value) modified = true;
				suffix = value;
			}
		}
		public string AkaFirstName
		{
			get { return akaFirstName; }
			set
			{
				if (value == null || value.TrimEnd() == "") value = null;
				if (akaFirstName != value) modified = true;
				akaFirstName = value;
			}
		}
		public string AkaLastName
		{
			get { return akaLastName; }
			set
			{
				if (value == null || value.TrimEnd() == "") value = null;
				if (akaLastName != value) modified = true;
				akaLastName = value;
			}
		}
		public Guid GenderUid
		{
			get { return genderUid; }
			set
			{
				// Guid, DateTime and bool setters compare directly with no normalization.
				// Guid.Empty and DateTime.MinValue serve as "no value", matching what the Funnel
				// readers return for missing nodes.
				if (genderUid != value) modified = true;
				genderUid = value;
			}
		}
		public DateTime Birthdate
		{
			get { return birthdate; }
			set
			{
				if (birthdate != value) modified = true;
				birthdate = value;
			}
		}
		public Guid MaritalStatusUid
		{
			get { return maritalStatusUid; }
			set
			{
				if (maritalStatusUid != value) modified = true;
				maritalStatusUid = value;
			}
		}
		public Guid RaceUid
		{
			get { return raceUid; }
			set
			{
				if (raceUid != value) modified = true;
				raceUid = value;
			}
		}
		public bool Hispanic
		{
			get { return hispanic; }
			set
			{
				if (hispanic != value) modified = true;
				hispanic = value;
			}
		}
		public Guid EthnicityUid
		{
			get { return ethnicityUid; }
			set
			{
				if (ethnicityUid != value) modified = true;
				ethnicityUid = value;
			}
		}
		public Guid LanguageUid
		{
			get { return languageUid; }
			set
			{
				if (languageUid != value) modified = true;
				languageUid = value;
			}
		}
		public Guid DominantHandUid
		{
			get { return dominantHandUid; }
			set
			{
				if (dominantHandUid != value) modified = true;
				dominantHandUid = value;
			}
		}
		public string SocialSecurityNumber
		{
			get { return socialSecurityNumber; }
			set
			{
				if (value == null || value.TrimEnd() == "") value = null;
				if (socialSecurityNumber != value) modified = true;
				socialSecurityNumber = value;
			}
		}
		public string Email1
		{
			get { return email1; }
			set
			{
				if (value == null || value.TrimEnd() == "") value = null;
				if (email1 != value) modified = true;
				email1 = value;
			}
		}
		public string Email2
		{
			get { return email2; }
			set
			{
				if (value == null || value.TrimEnd() == "") value = null;
				if (email2 != value) modified = true;
				email2 = value;
			}
		}
		public string DriverLicenseNumber
		{
			get { return driverLicenseNumber; }
			set
			{
				if (value == null || value.TrimEnd() == "") value = null;
				if (driverLicenseNumber != value) modified = true;
				driverLicenseNumber = value;
			}
		}
		public string DriverLicenseState
		{
			get { return driverLicenseState; }
			set
			{
				if (value == null || value.TrimEnd() == "") value = null;
				if (driverLicenseState != value) modified = true;
				driverLicenseState = value;
			}
		}

		/// <summary>
		/// Public fields that are initialized eagerly, so the constructor and SetStage can assign
		/// into them without null checks even when the person has no such address or phone.
		/// </summary>
		public AddressRec Address1 = new AddressRec();
		public AddressRec Address2 = new AddressRec();
		public PhoneRec Phone1 = new PhoneRec();
		public PhoneRec Phone2 = new PhoneRec();
		public PhoneRec Phone3 = new PhoneRec();
		public PhoneRec Phone4 = new PhoneRec();
		/// <summary>
		/// Order after construction: the patient's own pharmacies by DisplayOrder, all Active,
		/// followed by every other non-inactive listed pharmacy by Name, all inactive. Save emits
		/// only the active ones.
		/// </summary>
		public List<PharmacyRec> pharmacy = new List<PharmacyRec>();

		/// <summary>
		/// Changes only the first record with a matching uid; an unknown uid is silently ignored.
		/// The record-level flag is passed up to this object so that Save sees the change.
		/// </summary>
		public void SetPharmacy(Guid PharmacyUid, bool Active)
		{
			foreach (PharmacyRec rec in pharmacy)
			{
				if (rec.PharmacyUid != PharmacyUid) continue;
				rec.Active = Active;
				if (rec.modified) modified = true;
				break;
			}
		}

		/// <summary>
		/// Holds only employments with no end date, newest start date first, as built by the
		/// constructor.
		/// </summary>
		public List<EmployerRec> employer = new List<EmployerRec>();

		/// <summary>
		/// Overwrites every editable field of the first employer with this uid and ignores unknown
		/// uids. The owning flag is raised only if the employer record reports itself modified.
		/// </summary>
		public void SetEmployer(Guid EmployerUid, Guid EmploymentStatusUid, string Occupation, DateTime StartDate, DateTime EndDate)
		{
			foreach (EmployerRec rec in employer)
			{
				if (rec.EmployerUid != EmployerUid) continue;
				rec.EmploymentStatusUid = EmploymentStatusUid;
				rec.Occupation = Occupation;
				rec.StartDate = StartDate;
				rec.EndDate = EndDate;
				if (rec.modified) modified = true;
				break;
			}
		}

		/// <summary>
		/// Keeps digits only and stops after the tenth. For example, "(555) 123-4567 x89" gives
		/// "5551234567". Null gives "", and shorter input returns whatever digits it has.
		/// </summary>
		public static string StripPhone(string phoneNumber)
		{
			if (phoneNumber == null) return "";
			StringBuilder sb = new StringBuilder();
			foreach (char c in phoneNumber)
			{
				if (c >= '0' && c <= '9')
				{
					sb.Append(c);
					// The early return drops any extension digits past ten.
					if (sb.Length == 10) return sb.ToString();
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Inserts punctuation by the current builder length before each digit. For example,
		/// "5551234567" becomes "(555)123-4567", with no space after the parenthesis, and any
		/// further digits follow a space. Non-digits are dropped, and null gives "".
		/// </summary>
		public static string FormatPhone(string phoneNumber)
		{
			if (phoneNumber == null) return "";

			StringBuilder sb = new StringBuilder();

			foreach (char c in phoneNumber)
			{
				if (c >= '0' && c <= '9')
				{
					// Trace: length 0 puts "(" before digit 1; length 4 ("(555") puts ")" before
					// digit 4; length 8 ("(555)123") puts "-" before digit 7; length 13
					// ("(555)123-4567") puts " " before digit 11.
					switch (sb.Length)
					{
						case 0:
							sb.Append("(");
							break;
						case 4:
							sb.Append(")");
							break;
						case 8:
							sb.Append("-");
							break;
						case 13:
							sb.Append(" ");
							break;
					}
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Dash-separated variant: "5551234567" becomes "555-123-4567". A dash goes in at lengths 3
		/// and 7, and a space at length 12 before any extra digits. Null gives "".
		/// </summary>
		public static string UnformatPhone(string phoneNumber)
		{
            if (phoneNumber == null) return "";

			StringBuilder sb = new StringBuilder();

			foreach (char c in phoneNumber)
			{
				if (c >= '0' && c <= '9')
				{
					switch (sb.Length)
					{
						case 3:
						case 7:
							sb.Append("-");
							break;
						case 12:
							sb.Append(" ");
							break;
					}
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Loads from several factories into this object through the property setters, which raise
		/// modified along the way. The reset at the end is what makes a freshly loaded record read
		/// as unchanged.
		/// </summary>
		public DemographicsRec(Guid PatientUid, ObjectContext objectContext)
		{
			PersonFactory personFactory = new PersonFactory(objectContext);

			IList procRet = personFactory.FindStoredProcedure("LoadSurveyDemographics", "@Uid", PatientUid, "@SearchZip", null, "@SearchPhoneNumber", null);

			// FindFirst is dereferenced straight away, so a Person with this uid must exist.
			Person p = personFactory.FindFirst("(PersonUid = {0})", PatientUid);
			Prefix = p.Prefix;
			FirstName = p.FirstName;
			MiddleName = p.MiddleName;
			LastName = p.LastName;
			Suffix = p.Suffix;
			AkaFirstName = p.AkaFirstName;
			AkaLastName = p.AkaLastName;
			GenderUid = p.GenderUid;
			// Read through Nullable.Value, so the person must have a birthdate. PrimaryRace and
			// PrimaryEthnicity on the next lines are likewise dereferenced directly.
			Birthdate = p.Birthdate.Value;
			MaritalStatusUid = p.MaritalStatusUid;
			RaceUid = p.PrimaryRace.RaceUid;
			Hispanic = p.Hispanic;
			EthnicityUid = p.PrimaryEthnicity.EthnicityUid;
			LanguageUid = p.LanguageUid;
			DominantHandUid = p.DominantHandUid;
			SocialSecurityNumber = p.SocialSecurityNumber;

			// Each address and phone is copied only when present; otherwise the pre-built empty
			// record stays with all-null fields.
			if (p.Address1 != null)
			{
				Address1.Address1 = p.Address1.Address1;
				Address1.Address2 = p.Address1.Address2;
				Address1.City = p.Address1.City;
				Address1.State = p.Address1.State;
				Address1.Zip = p.Address1.Zip;
				Address1.Country = p.Address1.Country;
			}

			if (p.Address2 != null)
			{
				Address2.Address1 = p.Address2.Address1;
				Address2.Address2 = p.Address2.Address2;
				Address2.City = p.Address2.City;
				Address2.State = p.Address2.State;
				Address2.Zip = p.Address2.Zip;
				Address2.Country = p.Address2.Country;
			}
			if (p.Phone1 != null)
			{
				Phone1.PhoneNumber = p.Phone1.PhoneNumber;
				Phone1.PhoneTypeUid = p.Phone1.PhoneTypeUid;
			}
			if (p.Phone2 != null)
			{
				Phone2.PhoneNumber = p.Phone2.PhoneNumber;
				Phone2.PhoneTypeUid = p.Phone2.PhoneTypeUid;
			}
			if (p.Phone3 != null)
			{
				Phone3.PhoneNumber = p.Phone3.PhoneNumber;
				Phone3.PhoneTypeUid = p.Phone3.PhoneTypeUid;
			}
			if (p.Phone4 != null)
			{
				Phone4.PhoneNumber = p.Phone4.PhoneNumber;
				Phone4.PhoneTypeUid = p.Phone4.PhoneTypeUid;
			}
			Email1 = p.Email1;
			Email2 = p.Email2;
			DriverLicenseNumber = p.DriverLicenseNumber;
			DriverLicenseState = p.DriverLicenseState;

			// Remembers the patient's pharmacy uids so the catalog pass below does not add a
			// second record for any of them.
			List<Guid> usedPharmacies = new List<Guid>();
			PatientPharmacyFactory pharmacyFactory = new PatientPharmacyFactory(objectContext);
			IEntityObjectList<PatientPharmacy> patientPharmacies = pharmacyFactory.Find("(PatientUid = {0})", PatientUid);
			// DisplayOrder sorting fixes where the patient's pharmacies sit at the head of the
			// list.
			patientPharmacies.Sort("DisplayOrder", SortDirection.Ascending);
			foreach (PatientPharmacy hphp in patientPharmacies)
			{
                usedPharmacies.Add(hphp.PharmacyUid);
				PharmacyRec rec = new PharmacyRec();
				rec.Active = true;
                rec.PharmacyUid = hphp.PharmacyUid;
                rec.Name = hphp.Pharmacy.Name;
                if (hphp.Pharmacy.Address != null)
                {
					rec.Address.Address1 = hphp.Pharmacy.Address.Address1;
					rec.Address.Address2 = hphp.Pharmacy.Address.Address2;
					rec.Address.City = hphp.Pharmacy.Address.City;
					rec.Address.State = hphp.Pharmacy.Address.State;
					rec.Address.Zip = hphp.Pharmacy.Address.Zip;
					rec.Address.Country = hphp.Pharmacy.Address.Country;
                }
                if (hphp.Pharmacy.Phone1 != null)
				{
					rec.Phone1.PhoneTypeUid = hphp.Pharmacy.Phone1.PhoneTypeUid;
                    rec.Phone1.PhoneNumber = hphp.Pharmacy.Phone1.PhoneNumber;
				}
                if (hphp.Pharmacy.Phone2 != null)
				{
					rec.Phone2.PhoneTypeUid = hphp.Pharmacy.Phone2.PhoneTypeUid;
                    rec.Phone2.PhoneNumber = hphp.Pharmacy.Phone2.PhoneNumber;
                }
                if (hphp.Pharmacy.Phone3 != null)
				{
                    rec.Phone3.PhoneTypeUid = hphp.Pharmacy.Phone3.PhoneTypeUid;
                    rec.Phone3.PhoneNumber = hphp.Pharmacy.Phone3.PhoneNumber;
                }
                pharmacy.Add(rec);
			}

			// Appends the rest of the active catalog as inactive choices, so SetPharmacy and
			// SetStage can switch any of them on by uid.
			ListPharmacyFactory listPharmacyFactory = new ListPharmacyFactory(objectContext);
			IEntityObjectList<ListPharmacy> listPharmacies = listPharmacyFactory.Find("Inactive = false");
			listPharmacies.Sort("Name", SortDirection.Ascending);
			foreach (ListPharmacy hp in listPharmacies)
			{
				if (!usedPharmacies.Contains(hp.PharmacyUid))
				{
					PharmacyRec rec = new PharmacyRec();
					rec.Active = false;
					rec.PharmacyUid = hp.PharmacyUid;
					rec.Name = hp.Name;
					if (hp.Address != null)
					{
						rec.Address.Address1 = hp.Address.Address1;
						rec.Address.Address2 = hp.Address.Address2;
						rec.Address.City = hp.Address.City;
						rec.Address.State = hp.Address.State;
						rec.Address.Zip = hp.Address.Zip;
						rec.Address.Country = hp.Address.Country;
					}
					if (hp.Phone1 != null)
					{
						rec.Phone1.PhoneTypeUid = hp.Phone1.PhoneTypeUid;
						rec.Phone1.PhoneNumber = hp.Phone1.PhoneNumber;
					}
					if (hp.Phone2 != null)
					{
						rec.Phone2.PhoneTypeUid = hp.Phone2.PhoneTypeUid;
						rec.Phone2.PhoneNumber = hp.Phone2.PhoneNumber;
					}
					if (hp.Phone3 != null)
					{
						rec.Phone3.PhoneTypeUid = hp.Phone3.PhoneTypeUid;
						rec.Phone3.PhoneNumber = hp.Phone3.PhoneNumber;
					}
					pharmacy.Add(rec);
				}
			}

			PersonEmployerFactory personEmployerFactory = new PersonEmployerFactory(objectContext);
			IEntityObjectList<PersonEmployer> personEmployers = personEmployerFactory.Find("(PersonUid = {0})", PatientUid);
			// Newest employment first, which is also the order in which Save writes Employer
			// elements.
			personEmployers.Sort("StartDate", SortDirection.Descending);
			foreach (PersonEmployer hpho in personEmployers)
			{
				// Keeps only current employments; a missing end date or DateTime.MinValue both
				// mean "still employed".
				if (!hpho.EndDate.HasValue || hpho.EndDate == DateTime.MinValue)
				{
					EmployerRec rec = new EmployerRec();
					rec.Active = true;
					rec.EmployerUid = hpho.EmployerUid;
					rec.EmploymentStatusUid = hpho.EmploymentStatusUid;
					rec.Name = hpho.Employer.Corporation.Name;
					if (hpho.Occupation != null) rec.Occupation = hpho.Occupation.Name;
					// A null or MinValue start or end date is not copied, leaving the record's
					// default value.
					if (hpho.StartDate.HasValue && hpho.StartDate != DateTime.MinValue) rec.StartDate = hpho.StartDate.Value;
					if (hpho.EndDate.HasValue && hpho.EndDate != DateTime.MinValue) rec.EndDate = hpho.EndDate.Value;
					if (hpho.Employer.Corporation.Address != null)
					{
						rec.Address.Address1 = hpho.Employer.Corporation.Address.Address1;
						rec.Address.Address2 = hpho.Employer.Corporation.Address.Address2;
						rec.Address.City = hpho.Employer.Corporation.Address.City;
						rec.Address.State = hpho.Employer.Corporation.Address.State;
						rec.Address.Zip = hpho.Employer.Corporation.Address.Zip;
						rec.Address.Country = hpho.Employer.Corporation.Address.Country;
					}
					if (hpho.Employer.Corporation.Phone1 != null)
					{
						rec.Phone1.PhoneTypeUid = hpho.Employer.Corporation.Phone1.PhoneTypeUid;
						rec.Phone1.PhoneNumber = hpho.Employer.Corporation.Phone1.PhoneNumber;
					}
					if (hpho.Employer.Corporation.Phone2 != null)
					{
						rec.Phone2.PhoneTypeUid = hpho.Employer.Corporation.Phone2.PhoneTypeUid;
						rec.Phone2.PhoneNumber = hpho.Employer.Corporation.Phone2.PhoneNumber;
					}
					if (hpho.Employer.Corporation.Phone3 != null)
					{
						rec.Phone3.PhoneTypeUid = hpho.Employer.Corporation.Phone3.PhoneTypeUid;
						rec.Phone3.PhoneNumber = hpho.Employer.Corporation.Phone3.PhoneNumber;
					}
					if (hpho.Employer.Corporation.Phone4 != null)
					{
						rec.Phone4.PhoneTypeUid = hpho.Employer.Corporation.Phone4.PhoneTypeUid;
						rec.Phone4.PhoneNumber = hpho.Employer.Corporation.Phone4.PhoneNumber;
					}
					employer.Add(rec);
				}
			}

			// Must run last: every setter above raised a flag while copying stored values in.
			modified = false;
			Address1.modified = false;
			Address2.modified = false;
			Phone1.modified = false;
			Phone2.modified = false;
			Phone3.modified = false;
			Phone4.modified = false;
			foreach (PharmacyRec rec in pharmacy) rec.modified = false;
			foreach (EmployerRec rec in employer) rec.modified = false;
		}

		/// <summary>
		/// Turns the Guid.Empty sentinel into "" for XML output. FunnelGuid turns the resulting
		/// empty element back into Guid.Empty.
		/// </summary>
		public string Filter(Guid val)
		{
			if (val == Guid.Empty) return "";
			return val.ToString();
		}

		/// <summary>
		/// Writes DateTime.MinValue as "" and anything else as the current culture's long date,
		/// dropping the time of day. FunnelDateTime parses it back with Convert.ToDateTime, which
		/// also uses the current culture.
		/// </summary>
		public string Filter(DateTime val)
		{
			if (val == DateTime.MinValue) return "";
			return val.ToLongDateString();
		}

		/// <summary>
		/// A missing node and an empty node both give null. Save writes null strings as empty
		/// elements, so null round-trips to null.
		/// </summary>
		public string FunnelString(XmlNode doc, string xpath)
		{
			XmlNode n = doc.SelectSingleNode(xpath);
			if (n == null) return null;
			if (n.InnerText == "") return null;
			return n.InnerText;
		}

		/// <summary>
		/// Missing or empty gives Guid.Empty; any other text must be a valid Guid string, or the
		/// Guid constructor throws FormatException.
		/// </summary>
		public Guid FunnelGuid(XmlNode doc, string xpath)
		{
			XmlNode n = doc.SelectSingleNode(xpath);
			if (n == null) return Guid.Empty;
			if (n.InnerText == "") return Guid.Empty;
			return new Guid(n.InnerText);
		}

		/// <summary>
		/// Missing or empty gives DateTime.MinValue; other text must parse as a date under the
		/// current culture.
		/// </summary>
		public DateTime FunnelDateTime(XmlNode doc, string xpath)
		{
			XmlNode n = doc.SelectSingleNode(xpath);
			if (n == null) return DateTime.MinValue;
			if (n.InnerText == "") return DateTime.MinValue;
			return Convert.ToDateTime(n.InnerText);
		}

		/// <summary>
		/// Only a missing node gives false. Present text goes to Convert.ToBoolean, which expects a
		/// string such as the "True" or "False" that Save writes.
		/// </summary>
		public bool FunnelBool(XmlNode doc, string xpath)
		{
			XmlNode n = doc.SelectSingleNode(xpath);
			if (n == null) return false;
			return Convert.ToBoolean(n.InnerText);
		}

		/// <summary>
		/// Applies a pending, not yet completed survey answer on top of the loaded values. Call it
		/// after the constructor: the property setters raise modified whenever the staged value
		/// differs from the loaded one.
		/// </summary>
		public void SetStage(Guid PatientUid, ObjectContext objectContext)
		{
			MessageFactory messageFactory = new MessageFactory(objectContext);
			// Only the first open message is used; with none, the object keeps the loaded values.
			Message m = messageFactory.FindFirst("(PersonUid = {0})and (MessageTypeUid = {1})and (MessageSubTypeUid = {2})and (DateCompleted = null)", PatientUid, SystemGuid.SurveyMessageType, SystemGuid.PatientDemographicsSubMessageType);
			if (m == null) return;

			MessageSurveyFactory messageSurveyFactory = new MessageSurveyFactory(objectContext);
			MessageSurvey ms = messageSurveyFactory.FindFirst("MessageUid = {0}", m.MessageUid);
			if (ms != null)
			{
				// LoadXml throws on malformed MessageXml, which would leave fields assigned up to
				// that point.
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(ms.MessageXml);

				Prefix = FunnelString(doc, "//Demographics//Person//Prefix");
				FirstName = FunnelString(doc, "//Demographics//Person//FirstName");
				MiddleName = FunnelString(doc, "//Demographics//Person//MiddleName");
				LastName = FunnelString(doc, "//Demographics//Person//LastName");
				Suffix = FunnelString(doc, "//Demographics//Person//Suffix");
				AkaFirstName = FunnelString(doc, "//Demographics//Person//AkaFirstName");
				AkaLastName = FunnelString(doc, "//Demographics//Person//AkaLastName");
				GenderUid = FunnelGuid(doc, "//Demographics//Person//GenderUid");
				Birthdate = FunnelDateTime(doc, "//Demographics//Person//Birthdate");
				MaritalStatusUid = FunnelGuid(doc, "//Demographics//Person//MaritalStatusUid");
				RaceUid = FunnelGuid(doc, "//Demographics//Person//RaceUid");
				// Every scalar is overwritten, so a field absent from the XML resets to null,
				// Guid.Empty, MinValue or false rather than keeping its loaded value.
				Hispanic = FunnelBool(doc, "//Demographics//Person//Hispanic");
				EthnicityUid = FunnelGuid(doc, "//Demographics//Person//EthnicityUid");
				LanguageUid = FunnelGuid(doc, "//Demographics//Person//LanguageUid");
				DominantHandUid = FunnelGuid(doc, "//Demographics//Person//DominantHandUid");
				SocialSecurityNumber = FunnelString(doc, "//Demographics//Person//SocialSecurityNumber");

				// Address and phone fields go through the sub-records' own setters, so their
				// changes show in their own flags, not in modified.
				Address1.Address1 = FunnelString(doc, "//Demographics//Person//Address1//Address1");
				Address1.Address2 = FunnelString(doc, "//Demographics//Person//Address1//Address2");
				Address1.City = FunnelString(doc, "//Demographics//Person//Address1//City");
				Address1.State = FunnelString(doc, "//Demographics//Person//Address1//State");
				Address1.Zip = FunnelString(doc, "//Demographics//Person//Address1//Zip");
				Address1.Country = FunnelString(doc, "//Demographics//Person//Address1//Country");

				Address2.Address1 = FunnelString(doc, "//Demographics//Person//Address2//Address1");
				Address2.Address2 = FunnelString(doc, "//Demographics//Person//Address2//Address2");
				Address2.City = FunnelString(doc, "//Demographics//Person//Address2//City");
				Address2.State = FunnelString(doc, "//Demographics//Person//Address2//State");
				Address2.Zip = FunnelString(doc, "//Demographics//Person//Address2//Zip");
				Address2.Country = FunnelString(doc, "//Demographics//Person//Address2//Country");

				Phone1.PhoneNumber = FunnelString(doc, "//Demographics//Person//Phone1//PhoneNumber");
				Phone1.PhoneTypeUid = FunnelGuid(doc, "//Demographics//Person//Phone1//PhoneTypeUid");
				Phone2.PhoneNumber = FunnelString(doc, "//Demographics//Person//Phone2//PhoneNumber");
				Phone2.PhoneTypeUid = FunnelGuid(doc, "//Demographics//Person//Phone2//PhoneTypeUid");
				Phone3.PhoneNumber = FunnelString(doc, "//Demographics//Person//Phone3//PhoneNumber");
				Phone3.PhoneTypeUid = FunnelGuid(doc, "//Demographics//Person//Phone3//PhoneTypeUid");
				Phone4.PhoneNumber = FunnelString(doc, "//Demographics//Person//Phone4//PhoneNumber");
				Phone4.PhoneTypeUid = FunnelGuid(doc, "//Demographics//Person//Phone4//PhoneTypeUid");
				Email1 = FunnelString(doc, "//Demographics//Person//Email1");
				Email2 = FunnelString(doc, "//Demographics//Person//Email2");
				DriverLicenseNumber = FunnelString(doc, "//Demographics//Person//DriverLicenseNumber");
				DriverLicenseState = FunnelString(doc, "//Demographics//Person//DriverLicenseState");
				
				// Starts with every currently active pharmacy as a candidate for deactivation. The
				// XML then rescues the ones it lists, so afterwards exactly the listed, known
				// pharmacies are active.
				List<Guid> removePharmacy = new List<Guid>();
				foreach (PharmacyRec rec in pharmacy)
				{
					if (rec.Active) removePharmacy.Add(rec.PharmacyUid);
				}
				// Uids in the XML with no matching record are skipped; empty elements are skipped
				// before parsing.
				XmlNodeList phcyUidList = doc.SelectNodes("//Demographics//Pharmacy//PharmacyUid");
				foreach (XmlNode n in phcyUidList)
				{
					if (n.InnerText == "") continue;
					Guid PharmacyUid = new Guid(n.InnerText);
					// List.Remove drops one occurrence, which is enough because each uid was added
					// once above.
					if (removePharmacy.Contains(PharmacyUid)) removePharmacy.Remove(PharmacyUid);
					foreach (PharmacyRec rec in pharmacy)
					{
						if (rec.PharmacyUid != PharmacyUid) continue;
						rec.Active = true;
						if (rec.modified) modified = true;
						break;
					}
				}
				// Deactivates pharmacies that were active after loading but are absent from the
				// staged answer.
				foreach (Guid PharmacyUid in removePharmacy)
				{
					foreach (PharmacyRec rec in pharmacy)
					{
						if (rec.PharmacyUid != PharmacyUid) continue;
						rec.Active = false;
						if (rec.modified) modified = true;
						break;
					}
				}

				// Unlike pharmacies, employers missing from the XML keep their loaded values, and
				// XML employers with unknown uids are ignored.
				XmlNodeList empUidList = doc.SelectNodes("//Demographics//Employer");
				foreach (XmlNode n in empUidList)
				{
					// An Employer element whose children are all empty has empty InnerText and is
					// skipped before its uid is parsed.
					if (n.InnerText == "") continue;
					Guid EmployerUid = FunnelGuid(n, "EmployerUid");
					foreach (EmployerRec rec in employer)
					{
						if (rec.EmployerUid != EmployerUid) continue;
						rec.Active = true;
						rec.EmploymentStatusUid = FunnelGuid(n, "EmploymentStatusUid");
						rec.Occupation = FunnelString(n, "Occupation");
						rec.StartDate = FunnelDateTime(n, "StartDate");
						rec.EndDate = FunnelDateTime(n, "EndDate");
						if (rec.modified) modified = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Writes the current state as XML onto the patient's open demographics survey message and
		/// commits through objectContext. It does nothing when no practice settings row names a
		/// routing group, or when nothing changed and no message is open.
		/// </summary>
		public void Save(Guid PatientUid, ObjectContext objectContext)
		{
			PracticeSettingsFactory practiceSettingsFactory = new PracticeSettingsFactory(objectContext);
			// A settings row with a routing user group is required; the group found here becomes
			// the message recipient further down.
			PracticeSettings ps = practiceSettingsFactory.FindFirst("RouteSurveyMessageToUserGroupUid != {0}", Guid.Empty);
			if (ps == null) return;

			MessageFactory messageFactory = new MessageFactory(objectContext);
			IEntityObjectList<Message> messages = messageFactory.Find("(PersonUid = {0})and (MessageTypeUid = {1})and (MessageSubTypeUid = {2})and (DateCompleted = null)", PatientUid, SystemGuid.SurveyMessageType, SystemGuid.PatientDemographicsSubMessageType);

			// Folds the address and phone flags into modified; the result stays on the object
			// after Save returns.
			modified = modified || Address1.modified || Address2.modified || Phone1.modified || Phone2.modified || Phone3.modified || Phone4.modified;
			// An open message is rewritten even when nothing changed, so its XML always reflects
			// the latest state.
			if (!modified && messages.Count == 0) return;

			XmlDocument doc = new XmlDocument();
			MemoryStream ms = new MemoryStream();
			// The writer fills a MemoryStream that is reloaded into doc below, so doc.OuterXml is
			// what gets stored.
			XmlTextWriter t = new XmlTextWriter(ms, Encoding.Unicode);
			t.WriteStartDocument();
			t.WriteComment(" Patient Updated Demographics Information ");
			t.WriteStartElement("Demographics");
				t.WriteStartElement("Person");

					t.WriteElementString("Prefix", Prefix);
					t.WriteElementString("FirstName", FirstName);
					t.WriteElementString("MiddleName", MiddleName);
					t.WriteElementString("LastName", LastName);
					t.WriteElementString("Suffix", Suffix);
					t.WriteElementString("AkaFirstName", AkaFirstName);
					t.WriteElementString("AkaLastName", AkaLastName);
					t.WriteElementString("GenderUid", Filter(GenderUid));
					t.WriteElementString("Birthdate", Filter(Birthdate));
					t.WriteElementString("MaritalStatusUid", Filter(MaritalStatusUid));
					t.WriteElementString("RaceUid", Filter(RaceUid));
					t.WriteElementString("Hispanic", Hispanic.ToString());
					t.WriteElementString("EthnicityUid", Filter(EthnicityUid));
					t.WriteElementString("LanguageUid", Filter(LanguageUid));
					t.WriteElementString("DominantHandUid", Filter(DominantHandUid));
					t.WriteElementString("SocialSecurityNumber", SocialSecurityNumber);

					t.WriteStartElement("Address1");
						// An address with all fields null is written as an empty element, which
						// SetStage reads back as all-null fields.
						if (Address1.Address1 != null || Address1.Address2 != null || Address1.City != null || Address1.State != null || Address1.Zip != null || Address1.Country != null)
						{
							t.WriteElementString("Address1", Address1.Address1);
							t.WriteElementString("Address2", Address1.Address2);
							t.WriteElementString("City", Address1.City);
							t.WriteElementString("State", Address1.State);
							t.WriteElementString("Zip", Address1.Zip);
							t.WriteElementString("Country", Address1.Country);
						}
					t.WriteEndElement();
					t.WriteStartElement("Address2");
						if (Address2.Address1 != null || Address2.Address2 != null || Address2.City != null || Address2.State != null || Address2.Zip != null || Address2.Country != null)
						{
							t.WriteElementString("Address1", Address2.Address1);
							t.WriteElementString("Address2", Address2.Address2);
							t.WriteElementString("City", Address2.City);
							t.WriteElementString("State", Address2.State);
							t.WriteElementString("Zip", Address2.Zip);
							t.WriteElementString("Country", Address2.Country);
						}
					t.WriteEndElement();
					t.WriteStartElement("Phone1");
						// A phone is written only when it has a number; otherwise SetStage reads
						// null and Guid.Empty.
						if (Phone1.PhoneNumber != null)
						{
							t.WriteElementString("PhoneNumber", Phone1.PhoneNumber);
							t.WriteElementString("PhoneTypeUid", Filter(Phone1.PhoneTypeUid));
						}
					t.WriteEndElement();
					t.WriteStartElement("Phone2");
						if (Phone2.PhoneNumber != null)
						{
							t.WriteElementString("PhoneNumber", Phone2.PhoneNumber);
							t.WriteElementString("PhoneTypeUid", Filter(Phone2.PhoneTypeUid));
						}
					t.WriteEndElement();
					t.WriteStartElement("Phone3");
						if (Phone3.PhoneNumber != null)
						{
							t.WriteElementString("PhoneNumber", Phone3.PhoneNumber);
							t.WriteElementString("PhoneTypeUid", Filter(Phone3.PhoneTypeUid));
						}
					t.WriteEndElement();
					t.WriteStartElement("Phone4");
						if (Phone4.PhoneNumber != null)
						{
							t.WriteElementString("PhoneNumber", Phone4.PhoneNumber);
							t.WriteElementString("PhoneTypeUid", Filter(Phone4.PhoneTypeUid));
						}
					t.WriteEndElement();
					t.WriteElementString("Email1", Email1);
					t.WriteElementString("Email2", Email2);
					t.WriteElementString("DriverLicenseNumber", DriverLicenseNumber);
					t.WriteElementString("DriverLicenseState", DriverLicenseState);
				t.WriteEndElement();

				t.WriteStartElement("Pharmacy");
				// Only active pharmacies are listed; SetStage treats every listed pharmacy as
				// active and every unlisted one as inactive.
				foreach (PharmacyRec PharmacyRec in pharmacy)
				{
					if (PharmacyRec.Active) t.WriteElementString("PharmacyUid", PharmacyRec.PharmacyUid.ToString());
				}
				t.WriteEndElement();

				// Each employer is written as an Employer element in the layout SetStage reads back.
				foreach (EmployerRec EmployerRec in employer)
				{
					t.WriteStartElement("Employer");
						t.WriteElementString("EmployerUid", Filter(EmployerRec.EmployerUid));
						t.WriteElementString("EmploymentStatusUid", Filter(EmployerRec.EmploymentStatusUid));
						t.WriteElementString("Occupation", EmployerRec.Occupation);
						t.WriteElementString("StartDate", Filter(EmployerRec.StartDate));
						t.WriteElementString("EndDate", Filter(EmployerRec.EndDate));
					t.WriteEndElement();
				}

			t.WriteEndElement();
			t.WriteEndDocument();
			// The writer must be flushed and the stream rewound to 0 before Load, or doc would see
			// partial or no content. Close comes after Load because closing the writer also closes
			// the stream.
			t.Flush();
			ms.Flush();
			ms.Position = 0;
			doc.Load(ms);
			t.Close();

			// Reuses the first open message. A new one gets its type, subtype and urgency here.
			Message msg = messages.Count > 0 ? messages[0] : null;
			if (msg == null)
			{
				msg = messageFactory.CreateObject();
				messages.Add(msg);
				msg.MessageTypeUid = SystemGuid.SurveyMessageType;
				msg.MessageSubTypeUid = SystemGuid.PatientDemographicsSubMessageType;
				ListMessageUrgencyFactory listMessageUrgencyFactory = new ListMessageUrgencyFactory(objectContext);
				// Assumes an urgency named "Routine" exists, since lmu is dereferenced directly.
				ListMessageUrgency lmu = listMessageUrgencyFactory.FindFirst("Name = {0}", "Routine");
				msg.MessageUrgencyUid = lmu.MessageUrgencyUid;
			}
			// These header fields are reset on every save, for reused messages as well as new
			// ones.
			msg.CreatedByUid = Guid.Empty;
			msg.PersonUid = PatientUid;
			msg.Header = "Patient Demographic Changes";
			msg.AutoComplete = false;
			msg.CompletedByUid = Guid.Empty;
			msg.LastModifiedByUid = PatientUid;

			MessageSurveyFactory messageSurveyFactory = new MessageSurveyFactory(objectContext);
			// At most one survey row is kept per message; an existing one has its XML replaced.
			IEntityObjectList<MessageSurvey> messageSurveys = messageSurveyFactory.Find("MessageUid = {0}", msg.MessageUid);
			MessageSurvey mts = messageSurveys.Count > 0 ? messageSurveys[0] : null;
			if (mts == null)
			{
				mts = messageSurveyFactory.CreateObject();
				messageSurveys.Add(mts);
			}
			mts.MessageUid = msg.MessageUid;
			mts.MessageXml = doc.OuterXml;
			mts.LastModifiedByUid = PatientUid;

			MessageUserFactory messageUserFactory = new MessageUserFactory(objectContext);
			IEntityObjectList<MessageUser> messageUsers = messageUserFactory.Find("MessageUid = {0}", msg.MessageUid);
			// Routing is added only once, so a user group already attached to the message is left
			// as is.
			if (messageUsers.Count == 0)
			{
				MessageUser mtu = messageUserFactory.CreateObject();
				messageUsers.Add(mtu);
				mtu.UserUid = Guid.Empty;
				mtu.UserGroupUid = (ps == null) ? SystemGuid.Everyone : ps.RouteSurveyMessageToUserGroupUid;
				mtu.MessageUid = msg.MessageUid;
				mtu.LastModifiedByUid = PatientUid;
			}

			// Message, survey row and routing entry are created or updated in memory above and
			// committed together by this one call.
			objectContext.SaveChanges(true);
		}
    }
}
