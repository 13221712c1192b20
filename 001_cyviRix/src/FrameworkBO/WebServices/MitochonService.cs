/*
 * Sends a visit's clinical, demographic, payer and provider-license details to a remote service
 * through MitochonRepository, and turns the reply into decoded banner markup; a smaller
 * provider-only request returns an offer DTO. The public Create*DTO methods build the request
 * objects from database lookups that all run on the entity's own ObjectContext, and the private
 * helpers each fill one list field of that request. The static NotificationMessage and
 * FindPreviousMitochonMessage pair is separate from the requests: it creates a task message for a
 * provider's user unless an earlier message of the same subtype is still open.
 */
using FrameworkBO.WebServices.Mitochon;
using FrameworkBO.WebServices.Mitochon.DTO;
using cyviRix.FrameworkBO.WebServices.RestClients.Mitochon.DTO;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FrameworkBO.WebServices
{
    public class MitochonService
    {
        /// <summary>
        /// Built once in the constructor from the connection values and shared by both the
        /// eligibility and the asynchronous offer request.
        /// </summary>
        MitochonRepository mitochonRepository;

        public MitochonService(string norsaviaUrl, string username, string password, string environment)
        {
            mitochonRepository = new MitochonRepository(norsaviaUrl, username, password, environment);
        }

        /// <summary>
        /// Builds the request DTO on the calling thread, so all database lookups finish before
        /// Task.Run. Only the remote call and the parsing run on the thread pool.
        /// </summary>
        public Task<string> CreateEligibilityRequest(Visit v)
        {
            RequestDTO request = CreateEligibilityRequestDTO(v);

            return Task.Run(() =>
            {
                // Stays empty when the reply is empty, contains "Call Failed", has no array items,
                // or has no item that matches.
                string markup = "";

                ProviderInputDTO providerInput = new ProviderInputDTO();
                providerInput.provider_input = request;
                string response = mitochonRepository.EligibilityRequest(providerInput);

                if (!string.IsNullOrEmpty(response) && !response.Contains("Call Failed"))
                {
                    MitochonResponseDTO dtoRespones = new MitochonResponseDTO();

                    dtoRespones = JsonConvert.DeserializeObject<MitochonResponseDTO>(response);

                    if (dtoRespones != null && dtoRespones.array != null && dtoRespones.array.Count > 0)
                    {
                        foreach (var item in dtoRespones.array)
                        {
                            // Takes only the first item that has markup and whose location tag
                            // contains "mitochon_banner" in any letter case. The break skips all
                            // later matches.
                            if (!string.IsNullOrEmpty(item.markup) && item.location_tag.ToLower().Contains("mitochon_banner"))
                            {
                                // The markup arrives Base64-encoded, so the caller gets the
                                // decoded text, not the raw field.
                                markup = Util.Base64Tools.Base64Decode(item.markup);
                                break;
                            }
                        }
                    }
                }

                return markup;
            });
        }

        /// <summary>
        /// Unlike the eligibility call, this runs synchronously and returns the deserialized reply.
        /// An empty or null reply yields a new, unfilled DTO instead of null.
        /// </summary>
        public MitochonAsynchOfferResponseDTO CreateAsyncOfferRequest(Provider p)
        {
            MitochonAsynchOfferResponseDTO offerResponse = new MitochonAsynchOfferResponseDTO();
            AsyncOfferRequestDTO request = CreateAsynchOfferRequestDTO(p);

            AsyncProviderInputDTO providerInput = new AsyncProviderInputDTO();
            providerInput.provider_input = request;
            string response = mitochonRepository.AsynchOfferRequest(providerInput);

            if (!string.IsNullOrEmpty(response))
            {
                offerResponse = JsonConvert.DeserializeObject<MitochonAsynchOfferResponseDTO>(response);
            }

            return offerResponse;
        }

        /// <summary>
        /// Expects the visit to have a patient with a person and a rendering provider with a
        /// person, because those are read here without null checks. Most other values use ?. and
        /// are left null when missing.
        /// </summary>
        public RequestDTO CreateEligibilityRequestDTO(Visit v)
        {
            RequestDTO request = new RequestDTO();
            request.K1 = 1;
            request.K2 = v.RenderingProvider?.Specialty?.ANSICode;
            request.K3 = GetAgeRange(v.Patient.Person.AgeInYears);
            request.K4 = v.Patient.Person.Gender?.ANSICode;
            request.K5 = v.RenderingProvider?.Person?.Address1?.Zip;
            request.K6 = v.Patient.Person.Address1?.Zip;

            // Every helper gets the visit's own ObjectContext, so all lookups read from the same
            // context as the visit.
            request.K7 = GetActiveProblems(((GeneralObject)v).Context, v.PatientUid);
            request.K8 = GetPastProblems(((GeneralObject)v).Context, v.PatientUid);
            request.K9 = GetActiveMeds(((GeneralObject)v).Context, v.PatientUid);
            request.K10 = GetPastMeds(((GeneralObject)v).Context, v.PatientUid);
            request.K13 = GetPayor(((GeneralObject)v).Context, v.Patient);
            request.K16 = v.RenderingProvider?.NPI;
            // Passes the visit as well as its provider, so the license state can fall back to the
            // visit's service site.
            request.K25 = GetProviderLicense(((GeneralObject)v).Context, v.RenderingProvider, v);

            K26 provider = new K26();
            provider.first = v.RenderingProvider.Person.FirstName;
            provider.last = v.RenderingProvider.Person.LastName;
            request.K26 = provider;


            K27 site = new K27();
            site.Address = v.ServiceSite?.Address?.Address1;
            site.City = v.ServiceSite?.Address?.City;
            site.State = v.ServiceSite?.Address?.State;
            site.Zip = v.ServiceSite?.Address?.Zip;
            request.K27 = site;

            return request;
        }

        public AsyncOfferRequestDTO CreateAsynchOfferRequestDTO(Provider p)
        {
            AsyncOfferRequestDTO request = new AsyncOfferRequestDTO();
            // Only the NPI and license list are set. None of the patient or visit fields of the
            // eligibility request exist here.
            request.K16 = p.NPI;
            request.K25 = GetProviderLicenseForAsyncOffer(((GeneralObject)p).Context, p);

            return request;
        }

        /// <summary>
        /// Maps an age in years to a band code from 1 to 14. For example, 0 gives 1, 2 gives 2, 35
        /// gives 7 and 101 gives 14. Each band starts at the age where the one before it ends.
        /// </summary>
        private int GetAgeRange(int ageInYears)
        {
            if (ageInYears < 1)
            {
                return 1;
            }
            else if (ageInYears > 0 && ageInYears < 4)
            {
                return 2;
            }
            else if (ageInYears >= 4 && ageInYears < 11)
            {
                return 3;
            }
            else if (ageInYears >= 11 && ageInYears < 16)
            {
                return 4;
            }
            else if (ageInYears >= 16 && ageInYears < 21)
            {
                return 5;
            }
            else if (ageInYears >= 21 && ageInYears < 31)
            {
                return 6;
            }
            else if (ageInYears >= 31 && ageInYears < 41)
            {
                return 7;
            }
            else if (ageInYears >= 41 && ageInYears < 51)
            {
                return 8;
            }
            else if (ageInYears >= 51 && ageInYears < 61)
            {
                return 9;
            }
            else if (ageInYears >= 61 && ageInYears < 71)
            {
                return 10;
            }
            else if (ageInYears >= 71 && ageInYears < 81)
            {
                return 11;
            }
            else if (ageInYears >= 81 && ageInYears < 91)
            {
                return 12;
            }
            else if (ageInYears >= 91 && ageInYears < 101)
            {
                return 13;
            }
            else if (ageInYears > 100)
            {
                return 14;
            }

            return 0;
        }

        /// <summary>
        /// Returns one entry per problem row for the patient whose status is the active status
        /// GUID, or an empty list when there are none. Location carries the row's own UID as a
        /// string.
        /// </summary>
        private List<K7> GetActiveProblems(ObjectContext obj, Guid patientUid)
        {
            IEntityObjectList<PatientProblemDiagnosisHistory> activePatientProblem = (new PatientProblemDiagnosisHistoryFactory(obj)).Find("PatientUid = {0} AND ProblemStatusUid = {1} ", patientUid, SystemGuid.ProblemStatus_Active);

            List<K7> problems = new List<K7>();
            foreach (PatientProblemDiagnosisHistory problem in activePatientProblem)
            {

                K7 k7 = new K7();
                k7.Name = problem.Name;
                k7.ICD10 = problem.Code10;
                k7.ICD9 = problem.Code9;
                k7.Location = problem.PatientProblemDiagnosisHistoryUid.ToString();

                problems.Add(k7);
            }

            return problems;
        }

        private List<K8> GetPastProblems(ObjectContext obj, Guid patientUid)
        {
            // Keeps every status except the two excluded GUIDs, so rows with any other status,
            // including one with no status value the query might match, count as past problems.
            IEntityObjectList<PatientProblemDiagnosisHistory> PastPatientProblem = (new PatientProblemDiagnosisHistoryFactory(obj)).Find("PatientUid = {0} AND ProblemStatusUid != {1} AND ProblemStatusUid != {2} ", patientUid, SystemGuid.ProblemDiagnosisStatusActive, SystemGuid.ProblemDiagnosisStatusDeleted);

            List<K8> problems = new List<K8>();
            foreach (PatientProblemDiagnosisHistory problem in PastPatientProblem)
            {
                K8 k8 = new K8();
                k8.Name = problem.Name;
                k8.ICD10 = problem.Code10;
                k8.ICD9 = problem.Code9;

                problems.Add(k8);
            }

            return problems;
        }

        private List<K9> GetActiveMeds(ObjectContext obj, Guid patientUid)
        {
            // The MedicationSIGUid != NULL filter is what lets the loop read
            // medication.MedicationSIG without a null check. InactiveDate = NULL marks the row as
            // current.
            IEntityObjectList<RelPatientMedication> activeMeds = (new RelPatientMedicationFactory(obj)).Find("PatientUid = {0} AND MedicationSIGUid != NULL AND InactiveDate = NULL ", patientUid);

            List<K9> medications = new List<K9>();

            foreach (RelPatientMedication medication in activeMeds)
            {
                K9 k9 = new K9();
                k9.Name = medication.MedicationSIG.DrugName;
                k9.Amount = medication.MedicationSIG.Strength;
                k9.Units = medication.MedicationSIG.StrengthUnits;
                k9.NDC = medication.MedicationSIG.NDC;
                // The SIG UID, not the patient-medication row UID, is what goes into Location.
                k9.Location = medication.MedicationSIGUid.ToString();
                medications.Add(k9);
            }

            return medications;
        }

        private List<K10> GetPastMeds(ObjectContext obj, Guid patientUid)
        {
            // Same query as for active medications except InactiveDate != NULL, so each row with a
            // SIG lands in exactly one of the two lists. No Location is set on these entries.
            IEntityObjectList<RelPatientMedication> activeMeds = (new RelPatientMedicationFactory(obj)).Find("PatientUid = {0} AND MedicationSIGUid != NULL AND InactiveDate != NULL ", patientUid);

            List<K10> medications = new List<K10>();

            foreach (RelPatientMedication medication in activeMeds)
            {
                K10 k9 = new K10();
                k9.Name = medication.MedicationSIG.DrugName;
                k9.Amount = medication.MedicationSIG.Strength;
                k9.Units = medication.MedicationSIG.StrengthUnits;
                k9.NDC = medication.MedicationSIG.NDC;

                medications.Add(k9);
            }

            return medications;
        }


        private List<K13> GetPayor(ObjectContext obj, Patient p)
        {
            List<K13> payors = new List<K13>();

            // Without a main account, no insurance lookup runs and the list comes back empty.
            if (p.Person.MainAccount != null)
            {
                // Calls the stored procedure with the account UID and today's date, passed as a
                // date with no time.
                IEntityObjectList<ViewAccountPersonInsurancePlan> insurances = (IEntityObjectList<ViewAccountPersonInsurancePlan>)obj.GetObjects("LoadCCDAPatientInsurance", "@accountUid", p.Person.MainAccount?.AccountUid, "@date", DateTime.Now.Date);
                foreach (ViewAccountPersonInsurancePlan insurance in insurances)
                {
                    K13 k13 = new K13();
                    k13.Name = insurance.PayerName;
                    k13.Address = insurance.PlanAddress1;
                    k13.City = insurance.PlanCity;
                    k13.State = insurance.PlanState;
                    k13.Zip = insurance.PlanZip;
                    // Prefers the payer typology source code. For example, a plan with no typology
                    // code but a carrier UID sends that UID as its string form. If the plan chain
                    // is null, both attempts give null.
                    k13.carrier_id = insurance.AccountInsurance?.PersonInsurancePlan?.InsurancePlan?.PayerTypologySource?.Code;

                    if (k13.carrier_id == null)
                    {
                        k13.carrier_id = insurance.AccountInsurance?.PersonInsurancePlan?.InsurancePlan?.InsuranceCarrierUid.ToString();
                    }
                    payors.Add(k13);
                }
            }

            return payors;
        }

        private List<K25> GetProviderLicense(ObjectContext obj, Provider p, Visit v)
        {
            List<K25> license = new List<K25>();

            // FindFirst returns at most one license, so the list has zero or one entry. The
            // provider is matched on its PersonUid.
            ClaimFormatValue providerLicense = new ClaimFormatValueFactory(obj).FindFirst("ProviderUid = {0} AND ClaimFormatValueTypeUid = {1}", p.PersonUid, SystemGuid.SurescriptsStateLicenseNumberClaimFormatValueTypeUid);

            if (providerLicense != null)
            {
                K25 k25 = new K25();
                k25.License = providerLicense.Value;

                // The state comes from the provider's default service site address when there is
                // one. Otherwise it comes from the visit's service site, whose address is read
                // without null checks. If the visit is null, State is left unset.
                if (p.DefaultServiceSite != null && p.DefaultServiceSite.Address != null)
                {
                    k25.State = p.DefaultServiceSite.Address?.State;
                }
                else if (v != null)
                {
                    k25.State = v.ServiceSite.Address.State;
                }

                license.Add(k25);
            }

            return license;
        }

        private List<AsyncK25> GetProviderLicenseForAsyncOffer(ObjectContext obj, Provider p)
        {
            List<AsyncK25> license = new List<AsyncK25>();

            ClaimFormatValue providerLicense = new ClaimFormatValueFactory(obj).FindFirst("ProviderUid = {0} AND ClaimFormatValueTypeUid = {1}", p.PersonUid, SystemGuid.SurescriptsStateLicenseNumberClaimFormatValueTypeUid);

            if (providerLicense != null)
            {
                AsyncK25 k25 = new AsyncK25();
                k25.StateLicenseNumber = providerLicense.Value;

                if (p.DefaultServiceSite != null && p.DefaultServiceSite.Address != null)
                {
                    k25.StateLicenseState = p.DefaultServiceSite.Address?.State;
                }
                else
                {
                   // With no default site there is no visit to fall back on, so the state is sent
                   // as an empty string instead of being left null.
                   k25.StateLicenseState = "";
                }

                license.Add(k25);
            }

            return license;
        }

        public static void NotificationMessage(ObjectContext objectContext, Patient patient, Provider provider, string notificationType)
        {
            // A provider with no user account gets no message, and nothing is written.
            UserPRM user = new UserPRMFactory(objectContext).FindFirst("PersonUid = {0}", provider.PersonUid);

            if (user == null)
            {
                return;
            }

            ListMessageUrgency messageUrgency = new ListMessageUrgencyFactory(objectContext).FindFirst("Name = 'Routine'");
            ListMessageType messageType = new ListMessageTypeFactory(objectContext).FindFirst("Name = 'Task'");
            // The subtype is looked up by the notificationType text, scoped to the "Task" message
            // type. So the caller's string must match a subtype name under that type.
            ListMessageSubType messageSubType = new ListMessageSubTypeFactory(objectContext).FindFirst("Name = {0} AND MessageTypeUid = {1}", notificationType, messageType.MessageTypeUid);
            
            // True means a new message may be created: there is no earlier message, or the latest
            // one has a completion date.
            bool createMessage = FindPreviousMitochonMessage(objectContext, provider.PersonUid, messageSubType.MessageSubTypeUid);

            if (createMessage)
            {
                // The message, the MessageUser link and the MessageTask are all created in the
                // same context, and the single SaveChanges call persists them together.
                Message message = objectContext.CreateObject<Message>();

                if (messageSubType != null)
                {
                    message.MessageSubType = messageSubType;
                }
                message.MessageUrgency = messageUrgency;
                message.MessageType = messageType;
                message.MessageSubType = messageSubType;
                // The notificationType string is used both to find the subtype and as the visible
                // header.
                message.Header = notificationType;
                message.CreatedDateTime = DateTime.Now;

                // Creates the user link only if no row already ties this message to the provider's
                // user. The user is matched on PersonUid.
                MessageUser messageUser = new MessageUserFactory(objectContext).FindFirst("MessageUid={0} AND UserUid={1}", message.MessageUid, user.PersonUid);

                if (messageUser == null)
                {
                    messageUser = new MessageUserFactory(objectContext).CreateObject();
                    messageUser.MessageUserUid = Guid.NewGuid();
                    messageUser.UserUid = user.PersonUid;
                    messageUser.Message = message;
                }

                MessageTask messageTask = new MessageTaskFactory(objectContext).FindFirst("MessageUid={0}", message.MessageUid);

                if (messageTask == null)
                {
                    messageTask = new MessageTaskFactory(objectContext).CreateObject();
                    messageTask.MessageUid = message.MessageUid;
                    messageTask.Note = "Drug Sample Available";
                }

                objectContext.SaveChanges();
            }
        }

        /// <summary>
        /// Answers whether a new message may be created, not whether one was found. It returns
        /// false only when the latest message row exists and has an empty DateCompleted.
        /// </summary>
        public static bool FindPreviousMitochonMessage(ObjectContext objectContext, Guid providerUid, Guid messageSubTypeUid) 
        {
            System.Data.DataSet ds = objectContext.DbDataStore.FetchDataSet("GetLatestMitochonMessage", "@ProviderUid", providerUid, "@MessageSubTypeUid", messageSubTypeUid);

            // No result table at all is treated like no earlier message, so creation is allowed.
            if (ds.Tables.Count < 1)
            {
                return true;
            }

            if (ds.Tables[0].Rows.Count > 0)
            {
                // A database null in DateCompleted becomes an empty string through ToString, so a
                // row with no completion date falls through to false.
                if (!String.IsNullOrEmpty(ds.Tables[0].Rows[0]["DateCompleted"].ToString()))
                {
                    return true;
                }

                return false;
            }

            return true;
        }
    }
}
