using AppService.Core.Models.PatientResponsibilityEstimate;
using FrameworkBO.Server.Interfaces;
using FrameworkBO.Server.Interfaces.PatientResponsibilityEstimator;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Threading;
using static AppService.Core.Models.PatientResponsibilityEstimate.PatientEligibilityDto;

namespace FrameworkBO.Server.PatientResponsibilityEstimator
{
    /// <summary>
    /// Repository for managing patient eligibility (270s) within the Patient Responsibility Estimator (PRE).
    /// </summary>
    /// <remarks>
    /// This repository is responsible for retrieving patient eligibility, renewing it if necessary, and
    /// retrieving the result of that renewal. It also creates any other data needed to support the eligibility renewal.
    /// </remarks>
    public class PatientEligibilityRepository : IPatientEligibilityRepository
    {
        /// <summary>
        /// This is the default number of days a stored eligibility response stays current before a
        /// new request is made.
        /// </summary>
        private const int MaximumAllowedEligibilityDays = 3;
        private const string PREContext = nameof(PatientEligibilityRepository);

        /// <summary>
        /// Database context for application server operations.
        /// </summary>
        private readonly IAppServerDbContext _appServerDbContext;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="appServerDbContext">Application server database context object injected by DI.</param>
        public PatientEligibilityRepository(IAppServerDbContext appServerDbContext)
        {
            _appServerDbContext = appServerDbContext;
        }

        /// <summary>
        /// Creates the electronic EligibilityRequest record.
        /// </summary>
        /// <param name="oc"></param>
        /// <param name="personInsurancePlanUid"></param>
        /// <param name="providerUid"></param>
        /// <returns></returns>
        public EligibilityRequest CreateRequest(ObjectContext oc, Guid personInsurancePlanUid, Guid providerUid)
        {
            // One timestamp is used for both the request time and the date of service, so the two
            // always match on a new request.
            DateTime requestDateTime = DateTime.Now;

            PersonInsurancePlan pip = new PersonInsurancePlanFactory(oc).FindObject(personInsurancePlanUid);
            if (pip == null)
            {
                // A null return means the plan was not found and no request was created.
                return null;
            }

            // The new request is only attached to the given context; it is persisted only when the
            // caller saves that context, as RenewEligibility does.
            EligibilityRequest eligibilityRequest = new EligibilityRequestFactory(oc).CreateObject();

            eligibilityRequest.PatientUid = pip.PersonUid;
            eligibilityRequest.PersonInsurancePlanUid = pip.PersonInsurancePlanUid;
            eligibilityRequest.ProviderUid = providerUid;
            eligibilityRequest.RequestDateTime = requestDateTime;
            eligibilityRequest.DateOfService = requestDateTime;
            eligibilityRequest.MainAccountOnly = false;
            eligibilityRequest.DateOfService = requestDateTime;
            eligibilityRequest.TransmissionStatus = "Pending";
            eligibilityRequest.RequestType = "Electronic";

            // Saving in the scope of the business layer

            return eligibilityRequest;
        }

        /// <summary>
        /// Retrieves any currently unexpired eligibility 270 response (and the 'EligibilityDate') for the specified person insurance plan and provider.
        /// </summary>
        /// <param name="personInsurancePlanUid"></param>
        /// <param name="providerUid"></param>
        /// <param name="maxEligibilityDays"></param>
        /// <returns></returns>
        public PatientEligibilityDto GetCurrentEligibility(Guid personInsurancePlanUid, Guid providerUid, int maxEligibilityDays = MaximumAllowedEligibilityDays)
        {
            // Get the most recent, properly transmitted, electronic response from eligibility request
            DateTime eligibilityDate = DateTime.Now.AddDays(-maxEligibilityDays);

            using ObjectContext oc = _appServerDbContext.GetDefaultObjectContext(PREContext);

            // This starts as Unknown, and Unknown is returned when the plan exists but has no
            // recent response, which tells GetEligibility to renew.
            PatientEligibilityDto patientEligibility = new PatientEligibilityDto
            {
                Content = "",
                Status = PREstatus.Unknown
            };

            // ensure person insurance plan exists
            if (new PersonInsurancePlanFactory(oc).FindObject(personInsurancePlanUid) == null)
            {
                patientEligibility.Status = PREstatus.NoInsurancePlanFound;
                return patientEligibility;
            }

            // Only requests whose RequestDateTime falls after now minus maxEligibilityDays and
            // that already hold a ResponseX12 count as current; with the default of 3 days, a
            // request sent 3 days and 1 minute ago is ignored and a renewal follows.
            IEntityObjectList<EligibilityRequest> eligibilityRequests = new EligibilityRequestFactory(oc)
                .Find(
                "RequestDateTime > {0} AND PersonInsurancePlanUid = {1} AND ProviderUid = {2} AND ResponseX12 != {3}", eligibilityDate,
                personInsurancePlanUid, providerUid, null
            );

            // Sorting newest first makes index 0 the most recent response, so the returned
            // EligibilityDate is the latest request time within the window.
            eligibilityRequests.Sort("RequestDateTime", SortDirection.Descending);

            if (eligibilityRequests.Count > 0)
            {
                patientEligibility.Status = PatientEligibilityDto.PREstatus.Fetched;
                patientEligibility.Content = eligibilityRequests[0].ResponseX12;
                patientEligibility.EligibiltyDate = eligibilityRequests[0].RequestDateTime;
                return patientEligibility;
            }
            return patientEligibility;
        }

        /// <summary>
        /// Retrieves an unexpired eligibility 270 response (and the 'EligibilityDate') for person insurance plan and provider.
        /// </summary>
        /// <param name="personInsurancePlanUid"></param>
        /// <param name="providerUid"></param>
        /// <param name="maxEligibilityDays">defaults to <see cref="MaximumAllowedEligibilityDays"/></param>
        /// <returns>An eligibility DTO with the availability status. If status is 'Fetched' the 270 content will be supplied.</returns>
        public PatientEligibilityDto GetEligibility(Guid personInsurancePlanUid, Guid providerUid, int maxEligibilityDays = MaximumAllowedEligibilityDays)
        {
            // check for eligibility records
            PatientEligibilityDto patientEligibility = GetCurrentEligibility(personInsurancePlanUid, providerUid, maxEligibilityDays);

            // when no records found then renew the eligibility
            if (patientEligibility.Status == PatientEligibilityDto.PREstatus.Fetched)
            {
                return patientEligibility;
            }
            // Any status other than Fetched leads to a renewal, including NoInsurancePlanFound
            // from the lookup; RenewEligibility checks the plan again and returns the same status
            // in that case.
            return RenewEligibility(personInsurancePlanUid, providerUid);
        }
        /// <summary>
        /// Retrieves the loop count and wait time from MISC table
        /// </summary>
        /// <param name="maxLoopCount"></param>
        /// <param name="maxPauseSeconds"></param>
        public void GetEligibilityWaitTime(ref int maxLoopCount, ref int maxPauseSeconds)
        {
            const int DefaultMaxLoopCount = 6;
            const int DefaultMaxPauseSeconds = 10;

            maxLoopCount = DefaultMaxLoopCount;
            maxPauseSeconds = DefaultMaxPauseSeconds;

            // NOTE: It is possible missing list misc data will cause errors.
            using ObjectContext oc = _appServerDbContext.GetDefaultObjectContext(PREContext);

            // Each setting overrides its default only when the MISC row exists and is active;
            // otherwise the default is kept.
            ListMisc listMisc = new ListMiscFactory(oc).FindObject(
                SystemGuid.PatientResponsibilityEligibilityEstimator_RenewalWaitSeconds);
            if (listMisc != null && !listMisc.Inactive)
            {
                // Int32.Parse throws on a non-numeric Val, so bad MISC data fails the renewal
                // rather than falling back to the default.
                maxPauseSeconds = Int32.Parse(listMisc.Val);
            }

            listMisc = new ListMiscFactory(oc).FindObject(SystemGuid.PatientResponsibilityEligibilityEstimator_RenewalLoopCount);
            if (listMisc != null && !listMisc.Inactive)
            {
                maxLoopCount = Int32.Parse(listMisc.Val);
            }
        }

        /// <summary>
        /// Forces a renewal of the patient eligibility response.
        /// </summary>
        /// <remarks>
        /// This method performs several actions to ensure we return a patient insurance eligibility response to the caller.
        ///
        /// 1. The person insurance plan, the provider and the eligibility transmission job schedule must exist;
        ///    otherwise we exit and return the matching status.
        /// 2. Otherwise, we create a new electronic request and flag the job scheduled to process it to run
        ///    immediately. We wait until the response is received from the clearing house.
        /// </remarks>
        public PatientEligibilityDto RenewEligibility(Guid personInsurancePlanUid, Guid providerUid)
        {
            // Each validation step below overwrites Status with its own failure code, so on an
            // early return the caller sees which prerequisite was missing.
            PatientEligibilityDto patientEligibility = new PatientEligibilityDto
            {
                Content = "",
                Status = PREstatus.Unknown
            };

            using (ObjectContext oc = _appServerDbContext.GetDefaultObjectContext(PREContext))
            {
                // ensure person insurance plan exists
                PersonInsurancePlan personInsurancePlan = ValidatePersonInsurancePlan(oc, personInsurancePlanUid, ref patientEligibility);
                if (personInsurancePlan == null)
                {
                    return patientEligibility;
                }

                // ensure provider exists
                Provider provider = ValidateProvider(oc, providerUid, ref patientEligibility);
                if (provider == null)
                {
                    return patientEligibility;
                }

                // validate job exists
                JobSchedule jobSchedule = ValidateJobSchedule(oc, ref patientEligibility);
                if (jobSchedule == null)
                {
                    return patientEligibility;
                }

                // if all is ok, create new eligibility request
                EligibilityRequest eligibilityRequest = CreateRequest(oc, personInsurancePlan.PersonInsurancePlanUid, providerUid);
                // The request uid is copied before the context is disposed, because
                // WaitForEligibilityRenewal reloads the request by this uid in fresh contexts.
                patientEligibility.EligibilityRequestUid = eligibilityRequest.EligibilityRequestUid;
                // Setting RunImmediately flags the transmission job schedule to pick up the
                // pending request at once. It is persisted by the same SaveChanges call as the new
                // request, so the job never runs without the request being saved too.
                jobSchedule.RunImmediately = true;

                // Save the new PRE eligibility within the JobScheduleRecord and ListJobRecord
                oc.SaveChanges();
            }

            // Wait a few seconds for the response from the clearing house
            WaitForEligibilityRenewal(ref patientEligibility);
            return patientEligibility;
        }

        /// <summary>
        /// ValidateJobSchedule
        /// </summary>
        /// <param name="oc"></param>
        /// <param name="preDto"></param>
        /// <returns></returns>
        public JobSchedule ValidateJobSchedule(ObjectContext oc, ref PatientEligibilityDto preDto)
        {
            // There is no spid for the eligibility request because we do not have a chargeheader (responsibility tally) record yet.
            // we use a known job that creates a spid on the fly instead
            ListJob listJob = new ListJobFactory(oc).FindFirst(
                "Name = {0} AND Inactive = {1}", "Eligibility Transmission", false
            );
            // Job Scheduled within the 'Frameworks File Maintenance' Application
            if (listJob == null)
            {
                preDto.Status = PREstatus.NoEligibilityTransmissionJobFound;
                return null;
            }

            // Only active schedules of the active "Eligibility Transmission" job are considered.
            // When several exist, the most recently modified one is used.
            IEntityObjectList<JobSchedule> jobSchedules = new JobScheduleFactory(oc).Find(
                "JobUid = {0} AND Inactive = {1}", listJob.JobUid, false
            );
            if (jobSchedules.Count <= 0)
            {
                preDto.Status = PREstatus.NoJobSchedulesFound;
                return null;
            }

            jobSchedules.Sort("LastModifiedDate", SortDirection.Descending);
            return jobSchedules[0];
        }

        /// <summary>
        /// ValidatePersonInsurancePlan
        /// </summary>
        /// <param name="oc"></param>
        /// <param name="personInsurancePlanUid"></param>
        /// <param name="preDto"></param>
        /// <returns></returns>
        public PersonInsurancePlan ValidatePersonInsurancePlan(ObjectContext oc, Guid personInsurancePlanUid, ref PatientEligibilityDto preDto)
        {
            PersonInsurancePlan personInsurancePlan = new PersonInsurancePlanFactory(oc).FindObject(personInsurancePlanUid);
            if (personInsurancePlan == null)
            {
                preDto.Status = PREstatus.NoInsurancePlanFound;
            }
            return personInsurancePlan;
        }

        /// <summary>
        /// ValidateProvider
        /// </summary>
        /// <param name="oc"></param>
        /// <param name="providerUid"></param>
        /// <param name="preDto"></param>
        /// <returns></returns>
        public Provider ValidateProvider(ObjectContext oc, Guid providerUid, ref PatientEligibilityDto preDto)
        {
            Provider provider = new ProviderFactory(oc).FindObject(providerUid);
            if (provider == null)
            {
                preDto.Status = PREstatus.NoProviderFound;
            }
            return provider;
        }

        /// <summary>
        /// Wait for eligibility response with loop & pause
        /// </summary>
        /// <param name="preDto"></param>
        public void WaitForEligibilityRenewal(ref PatientEligibilityDto preDto)
        {
            // defaults for loop and pause can be changed with MISC table data
            int maxLoopCount = 6;
            int maxPauseSeconds = 10;
            // The local values are always overwritten by GetEligibilityWaitTime, which sets its
            // own defaults first.
            GetEligibilityWaitTime(ref maxLoopCount, ref maxPauseSeconds);

            // With the defaults of 6 loops and 10 seconds, the calling thread blocks for up to
            // about 60 seconds before reporting Timeout. The sleep comes before each check, so
            // even a fast reply is seen only after the first pause.
            for (int i = 0; i < maxLoopCount; i++)
            {
                System.Threading.Thread.Sleep(maxPauseSeconds * 1000);

                using ObjectContext oc = _appServerDbContext.GetDefaultObjectContext(PREContext);

                // check for updated record
                EligibilityRequest ereq = new EligibilityRequestFactory(oc)
                    .FindObject(preDto.EligibilityRequestUid);

                if (ereq != null)
                {
                    // A response is checked before the error flags, so a request that has both a
                    // ResponseX12 and an error is reported as Fetched.
                    if (ereq.ResponseX12 != null)
                    {
                        preDto.Content = ereq.ResponseX12;
                        preDto.EligibiltyDate = ereq.RequestDateTime;
                        preDto.Status = PatientEligibilityDto.PREstatus.Fetched;
                        return;
                    }

                    // error exit from loop
                    if (ereq != null && (ereq.Error != null || ereq.TransmissionStatus.Contains("Failed")))
                    {
                        preDto.Status = PatientEligibilityDto.PREstatus.Failed;
                        return;
                    }
                }
            }

            // exit with timeout if eligibility response is never received (ereq.ResponseX12 column)
            preDto.Status = PatientEligibilityDto.PREstatus.Timeout;
        }
    }
}
