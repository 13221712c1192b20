using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Patient : PatientBase
    {
        /// <summary>The &lt;patient&gt; node of an outgoing eRx message: name, birth date, gender and the person's phones.</summary>
        public XmlElement CreatePatientERxNode(XmlDocument doc)
        {
            XmlElement node = doc.CreateElement("patient");
            node.SetAttribute("uid", PatientUid.ToString());
            node.SetAttribute("mrn", MedicalRecordNumber);
            node.SetAttribute("lastName", Person.LastName);
            node.SetAttribute("firstName", Person.FirstName);
            node.SetAttribute("middleName", Person.MiddleName);
            node.SetAttribute("prefix", Person.Prefix);
            node.SetAttribute("suffix", Person.Suffix);
            node.SetAttribute("dob", Person.Birthdate.ToString("yyyyMMdd"));
            node.SetAttribute("gender", Person.Gender == null ? null : Person.Gender.ANSICode);
            foreach (Phone phone in new[] { Person.Phone1, Person.Phone2, Person.Phone3, Person.Phone4 }.Where(p => !p.IsEmpty))
            {
                XmlElement phoneNode = doc.CreateElement("phone");
                phoneNode.SetAttribute("number", phone.PhoneNumber);
                phoneNode.SetAttribute("type", phone.PhoneType);
                node.AppendChild(phoneNode);
            }
            return node;
        }

        /// <summary>The primary insurance (view row) of the patient's account.</summary>
        public ViewPrimaryInsurance GetPrimaryInsurance(Guid accountUid)
        {
            return Context.GetObject(new FetchSpecification<ViewPrimaryInsurance> { Qualifier = Qualifier.Format("AccountUid = {0}", accountUid) }) as ViewPrimaryInsurance;
        }

        /// <summary>The patient's caption as forms show it: name/external id/record number/age/DOB/gender, then the account's primary plan when an account is given.</summary>
        public Task<string> GetCaptionAsync(Guid? accountUid = null)
        {
            var parts = new[] { Person.FullName, ExternalID, MedicalRecordNumber, Person.Age, "DOB:" + Person.Birthdate.ToShortDateString(), Person.Gender == null ? null : Person.Gender.Name };
            string caption = string.Join("/", parts.Where(p => !string.IsNullOrEmpty(p)));
            Account account = accountUid.HasValue ? Context.GetObject<Account>(accountUid.Value) : null;
            AccountInsurance primary = account == null ? null : account.GetAccountPeriod(DateTime.Today)?.GetPrimaryInsurance();
            InsurancePlan plan = primary?.PersonInsurancePlan?.InsurancePlan;
            return Task.FromResult(plan == null ? caption : caption + "/" + plan.Name);
        }

        /// <summary>Adds the pharmacy to the patient's pharmacies (last in order) unless it is there already.</summary>
        public void AddPharmacy(ListPharmacy pharmacy)
        {
            if (PatientPharmacyPatient.Any(p => p.PharmacyUid == pharmacy.PharmacyUid))
                return;
            PatientPharmacy patientPharmacy = Context.CreateObject<PatientPharmacy>();
            patientPharmacy.PatientUid = PatientUid;
            patientPharmacy.PharmacyUid = pharmacy.PharmacyUid;
            patientPharmacy.DisplayOrder = PatientPharmacyPatient.Count;
        }

        /// <summary>Whether a vaccine given in the visit lacks a field the immunization (VXU) interface requires: lot, manufacturer, route, site, dose, VFC eligibility or funding source.</summary>
        public bool CheckVXURequiredFieldsMissing(Guid visitUid)
        {
            return ImmunizationHistoryPatient.Any(h => h.VisitUid == visitUid && !h.IsDelete && !h.PatientRefused &&
                (string.IsNullOrEmpty(h.VaccineLotNo) || h.VaccineMfrUid == Guid.Empty || h.VaccineRouteUid == Guid.Empty || h.VaccineSiteUid == Guid.Empty ||
                 string.IsNullOrEmpty(h.VaccineDose) || h.VFCEligibilityUid == Guid.Empty || h.VaccineFundingSourceUid == Guid.Empty));
        }

        /// <summary>"Last, First" for log lines.</summary>
        public string ToStringName()
        {
            return Person.LastName + ", " + Person.FirstName;
        }
    }

    public class PatientFactory : ObjectFactory<Patient>
    {
        public PatientFactory(ObjectContext context) : base(context) { }
    }
}
