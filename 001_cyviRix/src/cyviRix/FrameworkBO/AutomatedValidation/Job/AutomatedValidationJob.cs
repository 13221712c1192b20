/*
 * Runs an automated validation pass as a scheduled job. StartJob hands the work to Validate and
 * records any escaping exception in the job history. Validate loads the filter settings named by
 * the job parameters and reads the superbills that match them. If any match, it scrubs queued
 * claims and then runs ValidateAlphaII, but only when the scrub result is not an error. Progress
 * and error text accumulate in JobHistory.JobInfo through AddJobInfoMsg.
 */
using System;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.AutomatedValidation.Interfaces;
using cyviRix.FrameworkBO.AutomatedValidation.Repository;
using cyviRix.JobEngine.Jobs;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.AutomatedValidation.Job
{
    public class AutomatedValidationJob : JobBase
    {
        /// <summary>
        /// Appends to JobInfo rather than replacing it, so messages pile up over one run. For
        /// example, JobInfo "a" plus "b" becomes "a\nb", and an empty JobInfo becomes just "b". It
        /// returns false only when jh is null, and then nothing is recorded.
        /// </summary>
        public bool AddJobInfoMsg(JobHistory jh, string message)
        {
            if (jh == null)
                return false;

            string jobInfo = jh.JobInfo;
            if (!string.IsNullOrEmpty(jobInfo))
                jh.JobInfo = jobInfo + "\n" + message;
            else
                jh.JobInfo = message;
            return true;
        }

        public override void StartJob(JobHistory jh, IDBContext dbCntx, string sParams)
        {
            try
            {
                Validate(jh, dbCntx, sParams);
            }
            catch (Exception ex)
            {
                // Validate handles its own exceptions, so this catch only sees what escapes that
                // handler. For example, a null jh makes Validate's catch throw on jh.Status. Here
                // Status is not changed.
                AddJobInfoMsg(jh, ex.Message);
            }
        }

        public void Validate(JobHistory jh, IDBContext dbCntx, string sParams)
        {
            string caller = "AutomatedValidationJob.StartJob";
            try
            {
                // The cast requires dbCntx to be a DBContext; otherwise InvalidCastException is
                // caught below and recorded with Status 1.
                using (ObjectContext oc = ((DBContext)dbCntx).GetObjectContext(caller, true, null))
                {
                    IAutomatedValidationFilterRepository filterRepository = new AutomatedValidationFilterRepository();
                    filterRepository.Initialize(oc, jh.JobHistoryUid, sParams);

                    // The filter repository must be initialized first, because its
                    // serviceFilterData is what the validation repository is built from.
                    IAutomatedValidationRepository validationRepository = new AutomatedValidationRepository(filterRepository.serviceFilterData);
                    validationRepository.Initialize(dbCntx);
                    AddJobInfoMsg(jh, "\r\nRunning with parameters(" + sParams + ") ");
                    validationRepository.Read();

                    // SuperbillUids is read only after Read(), which fills it.
                    if (validationRepository.SuperbillUids.Length == 0)
                    {
                        AddJobInfoMsg(jh, "\r\nValidation filter criteria matched zero superbills.");
                    }
                    else
                    {
                        // {0:N0} prints the count with group separators and no decimals, for
                        // example 1234 as "1,234" under an English culture.
                        AddJobInfoMsg(jh, string.Format("\r\nValidation filter criteria matched {0:N0} superbills.", validationRepository.SuperbillUids.Length));
                        IAutomatedValidationService validationService = new AutomatedValidationService(validationRepository);
                        validationService.ScrubQueuedClaims(dbCntx);
                        string errorMessage;
                        // ValidateAlphaII runs only when the scrub result is not an error;
                        // otherwise the error text is logged and the run ends.
                        if (validationService.hdResultIsError(validationService.hdResult, out errorMessage))
                            AddJobInfoMsg(jh, errorMessage);
                        else
                            validationService.ValidateAlphaII(dbCntx);
                    }
                }
            }
            catch (Exception ex)
            {
                AddJobInfoMsg(jh, ex.Message);
                // Any exception inside Validate leaves its message in JobInfo and sets Status to
                // 1.
                jh.Status = 1;
            }
        }
    }
}
