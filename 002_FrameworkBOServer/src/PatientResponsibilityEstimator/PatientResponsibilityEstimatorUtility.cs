/*
 * Builds the request for a patient responsibility estimate from a superbill, visit, appointment or
 * patient id. ProcessCreateSessionRequest resolves the patient, provider, account and date of
 * service from those ids, checking them in a fixed order. BuildUtilityRequest then takes the
 * account's primary insurance and turns each procedure id into a ProcedureCode.
 * GetPatientResponsibilityEstimatorPostSessionRequest runs that step, loads patient details,
 * checks insurance, provider and eligibility, and packs everything with partner credentials,
 * practice address and a printed message into a PostSessionRequest. ProcessGetGatherDetailsRequest
 * resolves the same ids separately and returns only the provider and the procedure ids.
 */
using AppService.Core.Models.PatientResponsibilityEstimate;
using AppService.Core.Models.PatientResponsibilityEstimate.Service;
using AppService.Core.Models.PatientResponsibilityEstimator.Partner;
using AppService.Core.Models.Practice;
using FrameworkBO.Server.Interfaces.Practice;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Repositories.Models;
using PracticeSettingsDto = AppService.Core.Models.Practice.PracticeSettingsDto;

namespace FrameworkBO.Server.PatientResponsibilityEstimator
{
    /// <summary>
    /// Each lookup opens its own object context from the injected database context and disposes it
    /// before returning. The only state kept between calls is the injected services.
    /// </summary>
    public class PatientResponsibilityEstimatorUtility : IPatientResponsibilityEstimatorUtility
    {
        private readonly Interfaces.PatientResponsibilityEstimator.IPatientEligibilityRepository _eligibilityRepository;
        private readonly IPatientDetailsRepository _patientDetailsRepository;
        private readonly Interfaces.Practice.IPracticeSettingsService _practiceSettingsService;
        private readonly IAppServerDbContext _appServerDbContext;
        private readonly Interfaces.PatientResponsibilityEstimator.IPatientResponsibilityEstimatorApiRepository _preRepository;

        /// <summary>
        /// Stores the injected services without checking them. Any null only fails later, at the
        /// first call that uses that service.
        /// </summary>
        public PatientResponsibilityEstimatorUtility(IAppServerDbContext appServerDbContext,
                                                     Interfaces.PatientResponsibilityEstimator.IPatientEligibilityRepository eligibilityRepository,
                                                     IPatientDetailsRepository patientDetailsRepository,
                                                     Interfaces.Practice.IPracticeSettingsService practiceSettingsService,
                                                     Interfaces.PatientResponsibilityEstimator.IPatientResponsibilityEstimatorApiRepository
                                                     preRepository)
        {
            _appServerDbContext = appServerDbContext;
            _eligibilityRepository = eligibilityRepository;
            _patientDetailsRepository = patientDetailsRepository;
            _practiceSettingsService = practiceSettingsService;
            _preRepository = preRepository;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure returns early with a status and a
        /// message. The order is: request resolved, patient details, insurance plan, provider,
        /// eligibility. Only when every check passes is PostSessionRequest set and Status set to
        /// Success.
        /// </summary>
        public UtilityResponse GetPatientResponsibilityEstimatorPostSessionRequest(CreateSessionRequest request)
        {
            UtilityResponse result = new UtilityResponse();

            try
            {
                // Retrieve the estimator inputs
                UtilityRequest utilityRequest = ProcessCreateSessionRequest(request);
                // Null means no id resolved to a record: every id was empty or unparseable, or the
                // chosen record was not found. It is reported as a missing patient.
                if (utilityRequest == null)
                {
                    result.Status = UtilityResponseStatusEnum.PatientNotFound;
                    result.FailureMessage = "Patient not found";
                    return result;
                }

                // The UtilityRequest is passed here directly, because it derives from
                // PatientDetailsRequest and carries the resolved PatientUid.
                PatientDetails patientDetails = _patientDetailsRepository.GetPatientDetails(utilityRequest);
                if (patientDetails == null)
                {
                    result.Status = UtilityResponseStatusEnum.PatientNotFound;
                    result.FailureMessage = "Patient not found";
                    return result;
                }

                // Check that an insurance was found
                if (utilityRequest.PersonInsurancePlanUid == Guid.Empty)
                {
                    result.Status = UtilityResponseStatusEnum.InsuranceNotFound;
                    result.FailureMessage = "Insurance not found";
                    return result;
                }

                // An empty provider is most likely on the patient-only path. That path takes the
                // provider from the request's ProviderId, so a missing or malformed value ends
                // here.
                if (utilityRequest.ProviderUid == Guid.Empty)
                {
                    result.Status = UtilityResponseStatusEnum.ProviderNotFound;
                    result.FailureMessage = "Provider not found";
                    return result;
                }

                // Get the eligibility
                PatientEligibilityDto eligibilityResponse =
                    _eligibilityRepository.GetEligibility(utilityRequest.PersonInsurancePlanUid, utilityRequest.ProviderUid, 3);
                // This is stored before the status check so that a failed response still carries
                // the eligibility result. IsEligibilityFailure relies on that to tell an
                // eligibility failure from earlier failures, where this stays null.
                result.EligibilityResponse = eligibilityResponse;

                if (eligibilityResponse.Status != PatientEligibilityDto.PREstatus.HasEligibility)
                {
                    result.Status = UtilityResponseStatusEnum.EligibilityFailed;
                    // The message contains the enum name of the status the eligibility lookup
                    // returned.
                    result.FailureMessage = string.Format("Eligibility Failure: {0}", eligibilityResponse.Status);
                    return result;
                }

                // The eligibility content goes out as the Ansi271 payload. A known date is written
                // with the round-trip "o" format, an ISO 8601 text with its offset information.
                var request271 = new PostSessionRequest
                {
                    EmedixCredentials = GetEmedixCredentials(),
                    PatientDetails = patientDetails,
                    EligibilityDate =     // Always send an EligibilityDate, empty when unknown
                        ((eligibilityResponse.EligibiltyDate == null)
                            ? ""
                            : eligibilityResponse.EligibiltyDate.Value.ToString("o")),
                    Ansi271 = eligibilityResponse.Content,
                    ProcedureCodes = utilityRequest.ProcedureCodes,
                    ServiceProviderDetails = GetServiceProviderDetails(),
                    PrintingDetails = GetPrintingDetails()
                };

                // FailureMessage is set to an empty string rather than left null, so callers can
                // read it on success too.
                result.Status = UtilityResponseStatusEnum.Success;
                result.FailureMessage = String.Empty;
                result.PostSessionRequest = request271;

            }
            catch (System.Exception ex)
            {
                // Status is not assigned on this path, so it keeps the value a new UtilityResponse
                // starts with. Only the message shows that an exception happened.
                result.FailureMessage = "Exception: " + ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Resolves the provider and procedure ids for an estimate. Precedence is superbill, then
        /// visit, then appointment, then patient. A bare appointment is first redirected to its
        /// linked superbill or visit.
        /// </summary>
        public GetGatherDetailsResponse ProcessGetGatherDetailsRequest(GetGatherDetailsRequest request)
        {
            Guid patientId;
            // TryParse leaves the out value as Guid.Empty when parsing fails, so a null or
            // malformed id is treated as absent.
            _ = Guid.TryParse(request.PatientId, out patientId);
            Guid appointmentId;
            _ = Guid.TryParse(request.AppointmentId, out appointmentId);
            Guid visitId;
            _ = Guid.TryParse(request.VisitId, out visitId);
            Guid superbillId;
            _ = Guid.TryParse(request.SuperbillId, out superbillId);

            try
            {
                Guid providerUid = Guid.Empty;
                List<Guid> proceduresUids = new List<Guid>();
                using (ObjectContext objectContext = _appServerDbContext.GetDefaultObjectContext("PatientResponsibilityEstimatorUtility.ProcessGetGatherDetailsRequest"))
                {
                    Appointment appointment = null;

                    // Check if incoming details only included an Appointmnent
                    if (superbillId == Guid.Empty && visitId == Guid.Empty && appointmentId != Guid.Empty)
                    {
                        // Determine if the appointment is linked to a visit or a superbill. This supports the case where the appointment is linked to a visit but the visit has no procedures.
                        // In this case the estimate will make use of procedures on a superbill for the patient/account with the same Date of Service as the appointment
                        appointment = objectContext.GetObject<Appointment>(appointmentId);
                        // A superbill link wins over a visit link, and only the first link of each
                        // kind is used. For example, an appointment with one superbill link and
                        // two visit links resolves to that superbill.
                        if (appointment.SuperbillAppointment.Count() > 0)
                        {
                            superbillId = appointment.SuperbillAppointment[0].SuperbillUid;
                        }
                        else if (appointment.VisitAppointment.Count() > 0)
                        {
                            visitId = appointment.VisitAppointment[0].VisitUid;
                        }
                    }

                    // Check if incoming details include the SuperbillId
                    if (superbillId != Guid.Empty)
                    {
                        // GetObject's result is checked for null. When the superbill is missing,
                        // the method still returns Success with an empty provider and no
                        // procedures.
                        var superbill = objectContext.GetObject<Superbill>(superbillId);
                        if (superbill != null)
                        {
                            superbill.GetAccountInsurance(Superbill.Association.ClaimingProvider);     // Load the claiming provider
                            patientId = superbill.PatientUid;
                            providerUid = superbill.ClaimingProviderUid;
                            // Every procedure on the superbill is taken, with no performed filter,
                            // unlike the visit path.
                            foreach (var superbillProcedure in superbill.SuperbillProcedureSuperbill)
                            {
                                //Get procedureUids
                                proceduresUids.Add(superbillProcedure.Procedure.ProcedureUid);
                            }
                        }
                    }
                    else
                    {
                        // Check if incoming details include the VisitId
                        if (visitId != Guid.Empty)
                        {
                            var visit = objectContext.GetObject<Visit>(visitId);
                            if (visit != null)
                            {
                                // First() throws when the period has no insurance with
                                // DisplayOrder 1. The catch turns that into a FailureMessage
                                // response, so a visit without primary insurance cannot return
                                // provider details.
                                AccountInsurance accountInsurance = visit.Account.GetAccountPeriod(visit.VisitDate).AccountInsuranceAccountPeriod.Where(ai => ai.DisplayOrder == 1).First();
                                patientId = visit.PatientUid;
                                providerUid = visit.ProviderUid;
                                foreach (var visitProcedure in visit.VisitProcedureVisit)
                                {
                                    //Get procedureUids
                                    if (!visitProcedure.IsPerformed)
                                    {
                                        // Only procedures not yet performed go into the estimate.
                                        proceduresUids.Add(visitProcedure.Procedure.ProcedureUid);
                                    }
                                }
                            }
                        }
                        // Check if incoming details include the AppointmentId
                        else if (appointmentId != Guid.Empty)
                        {
                            // Reuses the appointment already loaded in the appointment-only step.
                            // Reaching here with it loaded means the appointment had no superbill
                            // or visit link.
                            appointment = appointment ?? objectContext.GetObject<Appointment>(appointmentId);
                            if (appointment != null)
                            {
                                AccountInsurance accountInsurance = appointment.Account.GetAccountPeriod(appointment.StartDateTime).AccountInsuranceAccountPeriod.Where(ai => ai.DisplayOrder == 1).First();
                                patientId = appointment.PatientUid;
                                providerUid = appointment.ProviderUid;
                            }
                        }
                        else if (patientId != Guid.Empty)
                        {
                            //Get provider from patient
                            var patient =objectContext.GetObject<Patient>(patientId);
                            if(patient != null)
                            {
                                // The primary insurance is looked up on the main account at the
                                // current time. patientId keeps the request's value, and no
                                // procedure ids are gathered on this path.
                                AccountInsurance accountInsurance = patient.Person.MainAccount.GetAccountPeriod(DateTime.Now).AccountInsuranceAccountPeriod.Where(ai => ai.DisplayOrder == 1).First();
                                providerUid = patient.ProviderUid;
                            }
                        }
                    }
                    var response = new GetGatherDetailsResponse();
                    response.GatherDetailsResponse = new GatherDetailsResponse();
                    // Success is true whenever no exception occurs, even if no id resolved. For
                    // example, a request with only a malformed PatientId returns ProviderId
                    // Guid.Empty and an empty ProcedureIds array.
                    response.Success = true;
                    response.GatherDetailsResponse.ProviderId = providerUid;
                    response.GatherDetailsResponse.ProcedureIds = proceduresUids.ToArray();
                    return response;
                }
            }
            catch (System.Exception ex)
            {
                // Only FailureMessage is set here. ProviderId and ProcedureIds are not filled on
                // this path.
                return new GetGatherDetailsResponse
                {
                    FailureMessage = "Exception: " + ex.Message
                };
            }           
        }

        /// <summary>
        /// Unlike ProcessGetGatherDetailsRequest, the procedures come from the request itself, and
        /// an appointment is not redirected to its superbill or visit. The chosen record supplies
        /// the patient, provider, account and date of service that BuildUtilityRequest needs.
        /// </summary>
        public UtilityRequest ProcessCreateSessionRequest(CreateSessionRequest request)
        {

            Guid patientId;
            _ = Guid.TryParse(request.PatientId, out patientId);
            Guid appointmentId;
            _ = Guid.TryParse(request.AppointmentId, out appointmentId);
            Guid visitId;
            _ = Guid.TryParse(request.VisitId, out visitId);
            Guid superbillId;
            _ = Guid.TryParse(request.SuperbillId, out superbillId);
            Guid providerId;
            _ = Guid.TryParse(request.ProviderId, out providerId);

            List<Guid> proceduresUids = new List<Guid>();
            // The request object itself is changed, so the caller's ProcedureIds becomes an empty
            // array rather than null.
            if (request.ProcedureIds == null)
            {
                request.ProcedureIds = new string[0];
            }

            foreach (var procedureId in request.ProcedureIds)
            {
                Guid procedureGuid;
                // Unparseable procedure ids are dropped without error. For example, ["abc", a
                // valid guid] yields one procedure uid.
                if (Guid.TryParse(procedureId, out procedureGuid))
                {
                    proceduresUids.Add(procedureGuid);
                }
            }

            try
            {
                // This value is replaced on every path that builds a request, so it only matters
                // as an initial value.
                DateTime dateOfService = DateTime.Now;
                using (ObjectContext objectContext = _appServerDbContext.GetDefaultObjectContext("PatientResponsibilityEstimatorUtility.ProcessGetGatherDetailsRequest"))
                {
                    UtilityRequest utilityRequest = null;
                    // Precedence is superbill, then visit, then appointment, then patient. The
                    // first non-empty id decides, even if its record is not found. For example, a
                    // missing superbill returns null even when a valid visit id was also given.
                    if (superbillId != Guid.Empty)
                    {
                        var superbill = objectContext.GetObject<Superbill>(superbillId);
                        if (superbill != null)
                        {
                            patientId = superbill.PatientUid;
                            providerId = superbill.ClaimingProviderUid;
                            // The cast throws when the superbill has no start date, and the catch
                            // passes the exception on.
                            dateOfService = (DateTime)superbill.ServiceDateStart;
                            utilityRequest = BuildUtilityRequest(objectContext, patientId, appointmentId, visitId, superbillId, superbill.Account, dateOfService, providerId, proceduresUids, 1, request.OriginUrl);
                        }
                    }
                    else if (visitId != Guid.Empty)
                    {
                        var visit = objectContext.GetObject<Visit>(visitId);
                        if (visit != null)
                        {
                            patientId = visit.PatientUid;
                            providerId = visit.ProviderUid;
                            // Casting VisitDate to DateTime throws if it has no value, as with the
                            // superbill start date.
                            dateOfService = (DateTime)visit.VisitDate;
                            utilityRequest = BuildUtilityRequest(objectContext, patientId, appointmentId, visitId, superbillId, visit.Account, dateOfService, providerId, proceduresUids, 1, request.OriginUrl);
                        }
                    }
                    else if (appointmentId != Guid.Empty)
                    {
                        var appointment = objectContext.GetObject<Appointment>(appointmentId);
                        if (appointment != null)
                        {
                            patientId = appointment.PatientUid;
                            providerId = appointment.ProviderUid;
                            dateOfService = appointment.StartDateTime;
                            utilityRequest = BuildUtilityRequest(objectContext, patientId, appointmentId, visitId, superbillId, appointment.Account, dateOfService, providerId, proceduresUids, 1, request.OriginUrl);
                        }
                    }
                    else if (patientId != Guid.Empty)
                    {
                        // The patient record is only checked for existence. providerId stays
                        // whatever the request supplied, possibly Guid.Empty.
                        var patient = objectContext.GetObject<Patient>(patientId);
                        if (patient != null)
                        {
                            // Patient-only estimates use today's date as the date of service.
                            dateOfService = (DateTime)NeoDate.Today;
                            utilityRequest = BuildUtilityRequest(objectContext, patientId, appointmentId, visitId, superbillId, patient.Person.MainAccount, dateOfService, providerId, proceduresUids, 1, request.OriginUrl);
                        }
                    }
                    // Null tells the caller no record was resolved. Exceptions thrown while
                    // building still propagate.
                    return utilityRequest;
                }
            }
            catch
            {
                // The exception goes on to the caller, which reports its message; null is kept for a missing record.
                throw;
            }
        }

        /// <summary>
        /// The account period in force on dateOfService decides which primary insurance applies.
        /// Every procedure code gets the same units value, and every caller shown passes 1.
        /// </summary>
        public static UtilityRequest BuildUtilityRequest(ObjectContext objectContext, Guid patientUid, Guid appointmentUid, Guid visitUid, Guid superbillUid, Account account, DateTime dateOfService, Guid providerUid, List<Guid> procedureUids, int units, string originUrl)
        {
            var procedureCodes = new List<ProcedureCode>();
            // First() throws when the account period has no insurance with DisplayOrder 1, so the
            // null check below never sees a null; the exception passes through
            // ProcessCreateSessionRequest to its caller.
            AccountInsurance accountInsurance = account.GetAccountPeriod(dateOfService).AccountInsuranceAccountPeriod.Where(ai => ai.DisplayOrder == 1).First();
            // One ProcedureCode is made per uid, in input order, with duplicates kept. An empty
            // list gives an empty ProcedureCodes array, not null.
            foreach (var procedureUid in procedureUids)
            {
                SuperbillProcedure superbillProcedure = GetSuperbillProcedureForEstimate(objectContext, patientUid, accountInsurance, providerUid, procedureUid);
                // The int casts drop any fractional part of charge and allowed amounts. For
                // example, 125.75 becomes 125.
                procedureCodes.Add(new ProcedureCode()
                {
                    Code = superbillProcedure.Procedure.Code,
                    Description = superbillProcedure.Procedure.Name,
                    ChargeAmount = (int)superbillProcedure.ProcedureCharge,
                    AllowedAmount = (int)superbillProcedure.ProcedureAllowed,
                    Units = units
                });
            }

            // These stay Guid.Empty only if no insurance was found. Because First() throws before
            // that, an empty plan uid here means the found insurance itself has an empty
            // PersonInsurancePlanUid.
            Guid accountInsuranceUid = Guid.Empty;
            Guid personInsurancePlanUid = Guid.Empty;
            if (accountInsurance != null)
            {
                accountInsuranceUid = accountInsurance.AccountInsuranceUid;
                personInsurancePlanUid = accountInsurance.PersonInsurancePlanUid;
            }
            UtilityRequest utilityRequest = new UtilityRequest()
            {
                PatientUid = patientUid,
                AppointmentUid = appointmentUid,
                VisitUid = visitUid,
                SuperbillUid = superbillUid,
                ProviderUid = providerUid,
                ProcedureCodes = procedureCodes.ToArray(),
                DateOfService = dateOfService,
                AccountInsuranceUid = accountInsuranceUid,
                PersonInsurancePlanUid = personInsurancePlanUid,
                OriginUrl = originUrl
            };
            return utilityRequest;

        }

        /// <summary>
        /// Creates a new Superbill and SuperbillProcedure in the given object context rather than
        /// reading stored ones. It sets the patient, the account of the insurance's period and the
        /// claiming provider. BuildUtilityRequest then reads Procedure, ProcedureCharge and
        /// ProcedureAllowed from the returned object.
        /// </summary>
        public static SuperbillProcedure GetSuperbillProcedureForEstimate(Neo.Core.ObjectContext objectContext, Guid patientUid, AccountInsurance accountInsurance, Guid providerUid, Guid procedureUid)
        {
            cyviRix.Prm.BusinessObject.Superbill sb = objectContext.CreateObject<cyviRix.Prm.BusinessObject.Superbill>();
            sb.PatientUid = patientUid;
            sb.AccountUid = accountInsurance.AccountPeriod.AccountUid;
            sb.ClaimingProviderUid = providerUid;
            SuperbillProcedure sp = objectContext.CreateObject<SuperbillProcedure>();
            // The procedure is tied to the new superbill only through its SuperbillUid, so the
            // superbill must be created first.
            sp.SuperbillUid = sb.SuperbillUid;
            sp.ProcedureUid = procedureUid;
            return sp;
        }

        /// <summary>
        /// Passes straight through to the estimator API repository.
        /// </summary>
        public AppService.Core.Models.PatientResponsibilityEstimator.Partner.EmedixCredentials GetEmedixCredentials()
        {
            return _preRepository.GetEmedixCredentials();
        }

        public AppService.Core.Models.PatientResponsibilityEstimator.Partner.ServiceProviderDetails GetServiceProviderDetails()
        {
            // Maps the practice name and main address into the service provider block. A practice
            // with no main address makes these property reads throw.
            PracticeSettingsDto practiceSettings = _practiceSettingsService.GetPracticeSettings();
            ServiceProviderDetails details = new ServiceProviderDetails()
            {
                ServiceProviderName = practiceSettings.PracticeName,
                ServiceProviderAddressLine1 = practiceSettings.MainAddress.Address1,
                ServiceProviderAddressLine2 = practiceSettings.MainAddress.Address2,
                ServiceProviderCity = practiceSettings.MainAddress.City,
                ServiceProviderState = practiceSettings.MainAddress.State,
                ServiceProviderZipCode = practiceSettings.MainAddress.Zip
            };
            return details;
        }

        public AppService.Core.Models.PatientResponsibilityEstimator.Partner.PrintingDetails GetPrintingDetails()
        {
            // The website is always empty and the message is fixed text, with \r\n line breaks
            // between its three sentences.
            PrintingDetails printingDetails = new PrintingDetails()
            {
                WebSiteUrl = "", 
                PatientMessage = "Based on your coverage and our contract with your insurance company we have estimated your financial responsibility.  \r\nThis amount is not the final bill, which may be more or less, depending on the final determination.  \r\nThis estimate is given to you as a courtesy to allow for planning your payment."
            };
            return printingDetails;
        }
    }

    /// <summary>
    /// Adds the insurance plan, the built procedure codes and the origin URL to the patient and
    /// encounter keys inherited from PatientDetailsRequest.
    /// </summary>
    public class UtilityRequest : PatientDetailsRequest
    {
        public Guid PersonInsurancePlanUid { get; set; }
        public ProcedureCode[] ProcedureCodes { get; set; }
        public string OriginUrl { get; set; }
    }

    /// <summary>
    /// PostSessionRequest is set only on success. EligibilityResponse is set once the eligibility
    /// lookup has run, whether it passed or not.
    /// </summary>
    public class UtilityResponse
    {
        public UtilityResponseStatusEnum Status { get; set; }
        public PatientEligibilityDto EligibilityResponse { get; set; }
        public PostSessionRequest PostSessionRequest { get; set; }
        public string FailureMessage { get; set; }
    }

    public static class PatientResponsibilityEstimatorUtilityResponseExtension
    {
        public static bool IsEligibilityFailure(this UtilityResponse response)
        {
            // This is false when EligibilityResponse is null, that is, when the response failed
            // before the eligibility lookup. So a missing patient, insurance or provider is not
            // reported as an eligibility failure.
            return response.EligibilityResponse != null && response.EligibilityResponse.Status != PatientEligibilityDto.PREstatus.HasEligibility;
        }
    }

}
