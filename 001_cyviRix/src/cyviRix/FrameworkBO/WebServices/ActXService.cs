/*
 * Builds ActX requests for one patient from the local Person and Patient records and the REST
 * settings stored on the ActX HL7 partner row, then hands them to an ActXRepository. All three
 * methods repeat the same steps. Each looks up the partner by SystemGuid.ActXPartner, copies
 * demographics into a PatientInfo, reads credentials and endpoints from the partner's REST tab,
 * and builds the repository from them. GetPatientStatus runs the repository call inside a task and
 * turns any failure into false. The two medication methods call the repository directly and return
 * null when no partner is configured.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using RestClients.ActX;
using RestClients.ActX.JsonObjects;
using RestClients.ActX.JsonResponseObjects;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using cyviRix.Framework.Util;

namespace cyviRix.FrameworkBO.WebServices
{
    /// <summary>
    /// All members are static and share no fields, so every call looks up the partner and patient
    /// data again.
    /// </summary>
    public class ActXService
    {
        /// <summary>
        /// This method will check the PatientStatus in ActX 
        /// </summary>
        public static Task<bool> GetPatientStatus(ObjectContext objectContext, Guid personUid)
        {
            // The partner row acts as the switch for the whole method. When it is missing, no
            // patient data is read and no repository is built.
            HL7Partner hL7Partner = new HL7PartnerFactory(objectContext).FindFirst("HL7PartnerUid",
               SystemGuid.ActXPartner);
            if (hL7Partner != null)
            {
                
                UserInfo userInfo = null;
                // Fields the local record does not supply (second and third address lines, home
                // phone, email, token) are sent as empty strings.
                PatientInfo patientInfo = new PatientInfo();

                // Both lookups use the same personUid. The Patient record is used only for
                // ExternalID, which becomes entity_patient_id.
                Person person = new PersonFactory(objectContext).FindFirst(Person.PersonUidProperty, personUid);
                Prm.BusinessObject.Patient patient = new PatientFactory(objectContext).FindFirst(Prm.BusinessObject.Patient.PersonUidProperty, personUid);


                // The null-conditional reads leave address, city, state and postal code null when
                // the person has no primary address.
                patientInfo.addr1 = person.Address1?.Address1;
                patientInfo.addr2 = "";
                patientInfo.addr3 = ""; 
                patientInfo.home_phone = "";
                patientInfo.city = person.Address1?.City;
                patientInfo.state_or_province = person.Address1?.State;
                patientInfo.postal_code = person.Address1?.Zip;
                patientInfo.last_name = person.LastName;
                patientInfo.middle_name = person.MiddleName;
                patientInfo.first_name = person.FirstName;
                if(person.Birthdate != null)
                {
                    // The date of birth is sent as month/day/year without zero padding, so a
                    // birthdate of 7 March 1985 becomes "3/7/1985".
                    patientInfo.dob = person.Birthdate.Month.ToString()
                                      + "/" + person.Birthdate.Day.ToString()
                                      + "/" + person.Birthdate.Year.ToString();
                }
                else
                {
                    patientInfo.dob = "";
                }
                patientInfo.email = "";
                patientInfo.gender = person.Gender?.ANSICode;
                patientInfo.entity_patient_id = patient.ExternalID;
                patientInfo.token = "";
                

                string norsaViaURL = "";
                string actXURL = "";
                try
                {
                    // The XML is parsed before userInfo is created. If RestTabXML is malformed,
                    // the exception is thrown here and caught below, leaving userInfo null and
                    // both URLs empty. The repository is still constructed with those values.
                    XElement element = XElement.Parse(hL7Partner.RestTabXML);

                    userInfo = new UserInfo();
                    userInfo.EntityID = hL7Partner.GetRestTabValue("ActXClientID");
                    userInfo.EntitySecret = hL7Partner.GetRestTabValue("ActXClientSecret");
                    userInfo.PartnerID = hL7Partner.GetRestTabValue("ActXPartnerID");
                    userInfo.PartnerSecret = hL7Partner.GetRestTabValue("ActXPartnerSecret");
                    norsaViaURL = hL7Partner.GetRestTabValue("NorsaviaURL");

                    // TestMode decides which endpoint key is read, and the same flag is also
                    // passed on to the repository constructor.
                    if (hL7Partner.TestMode)
                    {
                        actXURL = hL7Partner.GetRestTabValue("ActXTestURL");
                    }
                    else
                    {
                        actXURL = hL7Partner.GetRestTabValue("ActXURL");
                    }
                }
                catch (Exception ex)
                {
                    // The failure is only logged, and execution continues to the repository call
                    // with whatever settings were read before the exception.
                    Logging.LogException("An exception occurred while loading the Rest Settings from HL7Partner.", ex);
                }

                // Everything the repository needs reaches it through this constructor. No later
                // call passes further patient or partner data.
                var actx = new ActXRepository(norsaViaURL, actXURL, hL7Partner.TestMode, userInfo, patientInfo);

                // Using the Run method to create a new task is a good way to guarantee that the method does not deadlock
                return Task.Run(() =>
                {
                    // Any exception from the status check is swallowed and reported as false, so
                    // callers cannot tell an ActX error from a negative answer.
                    try
                    {
                        return actx.isPatientActX();
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                });
            }
            else
            {
                // With no ActX partner configured, the returned task still completes normally,
                // always with false.
                return Task.Run(() =>
                {
                    return false;
                });
            }

        }

        /// <summary>
        /// This method will request the medication alerts for one medication from ActX 
        /// </summary>
        public static ClinicalResults GetMedicationAlert(ObjectContext objectContext, String medName, Guid personUid)
        {
            // Same partner lookup as GetPatientStatus. When the partner is missing,
            // clinicalResults stays null, and that null is what the caller receives.
            HL7Partner hL7Partner = new HL7PartnerFactory(objectContext).FindFirst("HL7PartnerUid",
               SystemGuid.ActXPartner);
            ClinicalResults clinicalResults = null;

            if (hL7Partner != null)
            {

                UserInfo userInfo = null;
                PatientInfo patientInfo = new PatientInfo();

                Person person = new PersonFactory(objectContext).FindFirst(Person.PersonUidProperty, personUid);
                Prm.BusinessObject.Patient patient = new PatientFactory(objectContext).FindFirst(Prm.BusinessObject.Patient.PersonUidProperty, personUid);


                patientInfo.addr1 = person.Address1?.Address1;
                patientInfo.addr2 = "";
                patientInfo.addr3 = "";
                patientInfo.home_phone = "";
                patientInfo.city = person.Address1?.City;
                patientInfo.state_or_province = person.Address1?.State;
                patientInfo.postal_code = person.Address1?.Zip;
                patientInfo.last_name = person.LastName;
                patientInfo.middle_name = person.MiddleName;
                patientInfo.first_name = person.FirstName;
                // The dob uses the same unpadded month/day/year format as GetPatientStatus, so 25
                // December 2001 becomes "12/25/2001".
                patientInfo.dob = person.Birthdate.Month.ToString()
                                  + "/" + person.Birthdate.Day.ToString()
                                  + "/" + person.Birthdate.Year.ToString();
                patientInfo.email = "";
                patientInfo.gender = person.Gender?.ANSICode;
                patientInfo.entity_patient_id = patient.ExternalID;
                patientInfo.token = "";


                string norsaViaURL = "";
                string actXURL = "";
                try
                {
                    // As in GetPatientStatus, a parse failure here is logged and leaves userInfo
                    // null and the URLs empty.
                    XElement element = XElement.Parse(hL7Partner.RestTabXML);

                    userInfo = new UserInfo();
                    userInfo.EntityID = hL7Partner.GetRestTabValue("ActXClientID");
                    userInfo.EntitySecret = hL7Partner.GetRestTabValue("ActXClientSecret");
                    userInfo.PartnerID = hL7Partner.GetRestTabValue("ActXPartnerID");
                    userInfo.PartnerSecret = hL7Partner.GetRestTabValue("ActXPartnerSecret");
                    norsaViaURL = hL7Partner.GetRestTabValue("NorsaviaURL");

                    if (hL7Partner.TestMode)
                    {
                        actXURL = hL7Partner.GetRestTabValue("ActXTestURL");
                    }
                    else
                    {
                        actXURL = hL7Partner.GetRestTabValue("ActXURL");
                    }
                }
                catch (Exception ex)
                {
                    Logging.LogException("An exception occurred while loading the Rest Settings from HL7Partner.", ex);
                }

                var actx = new ActXRepository(norsaViaURL, actXURL, hL7Partner.TestMode, userInfo, patientInfo);
                // The call is synchronous and outside any try block, so exceptions from
                // requestMedicationResults reach the caller instead of becoming null.
                clinicalResults = actx.requestMedicationResults(medName);
            }
            return clinicalResults;
        }

        /// <summary>
        /// This method will request the medication alerts for several medications from ActX 
        /// </summary>
        public static ClinicalResults GetMedicationsAlert(ObjectContext objectContext, String[] medNames, Guid personUid)
        {
            // Setup is identical to GetMedicationAlert. Only the final repository call differs: it
            // takes the whole array of names.
            HL7Partner hL7Partner = new HL7PartnerFactory(objectContext).FindFirst("HL7PartnerUid",
               SystemGuid.ActXPartner);
            ClinicalResults clinicalResults = null;
            if (hL7Partner != null)
            {

                UserInfo userInfo = null;
                PatientInfo patientInfo = new PatientInfo();

                Person person = new PersonFactory(objectContext).FindFirst(Person.PersonUidProperty, personUid);
                Prm.BusinessObject.Patient patient = new PatientFactory(objectContext).FindFirst(Prm.BusinessObject.Patient.PersonUidProperty, personUid);


                patientInfo.addr1 = person.Address1?.Address1;
                patientInfo.addr2 = "";
                patientInfo.addr3 = "";
                patientInfo.home_phone = "";
                patientInfo.city = person.Address1?.City;
                patientInfo.state_or_province = person.Address1?.State;
                patientInfo.postal_code = person.Address1?.Zip;
                patientInfo.last_name = person.LastName;
                patientInfo.middle_name = person.MiddleName;
                patientInfo.first_name = person.FirstName;
                patientInfo.dob = person.Birthdate.Month.ToString()
                                  + "/" + person.Birthdate.Day.ToString()
                                  + "/" + person.Birthdate.Year.ToString();
                patientInfo.email = "";
                patientInfo.gender = person.Gender?.ANSICode;
                patientInfo.entity_patient_id = patient.ExternalID;
                patientInfo.token = "";


                string norsaViaURL = "";
                string actXURL = "";
                try
                {
                    XElement element = XElement.Parse(hL7Partner.RestTabXML);

                    userInfo = new UserInfo();
                    userInfo.EntityID = hL7Partner.GetRestTabValue("ActXClientID");
                    userInfo.EntitySecret = hL7Partner.GetRestTabValue("ActXClientSecret");
                    userInfo.PartnerID = hL7Partner.GetRestTabValue("ActXPartnerID");
                    userInfo.PartnerSecret = hL7Partner.GetRestTabValue("ActXPartnerSecret");
                    norsaViaURL = hL7Partner.GetRestTabValue("NorsaviaURL");

                    if (hL7Partner.TestMode)
                    {
                        actXURL = hL7Partner.GetRestTabValue("ActXTestURL");
                    }
                    else
                    {
                        actXURL = hL7Partner.GetRestTabValue("ActXURL");
                    }
                }
                catch (Exception ex)
                {
                    Logging.LogException("An exception occurred while loading the Rest Settings from HL7Partner.", ex);
                }

                var actx = new ActXRepository(norsaViaURL, actXURL, hL7Partner.TestMode, userInfo, patientInfo);
                // All names go to the repository in a single call. With no partner configured, the
                // method returns null and medNames is never read.
                clinicalResults = actx.requestMedicationResults(medNames);
            }
            return clinicalResults;
        }
    }
}
