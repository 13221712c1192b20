/*
 * Polling processor for successful form-submission poll responses. It parses the raw JSON into a
 * PollFormSubmissionsResponse and passes each returned submission, in order, to
 * IFormSubmissionUpdate. A response flagged as unsuccessful goes to PollingErrorInResponse with
 * its error message instead. The constructor sets SendOnce.
 */
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Models.Forms;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Newtonsoft.Json;
using Neo.Core;
using System;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling.Forms
{
    public class PollFormSubmissions : InteliChartPollingProcessorBase, IInteliChartPollingProcessor
    {
        private readonly IFormSubmissionUpdate _formSubmissionUpdate;

        public PollFormSubmissions(IAppServerDbContext dbContextProvider, IInteliChartLogger logger, IFormSubmissionUpdate formSubmissionUpdate) : base(dbContextProvider, logger)
        {
            _formSubmissionUpdate = formSubmissionUpdate;
            SendOnce = true;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                // An empty or null body is treated as nothing to process rather than as an error.
                if (string.IsNullOrEmpty(payloadContext.RawReturn))
                {
                    return;
                }

                var pollingResponse = ConvertToDto<PollFormSubmissionsResponse>(payloadContext.RawReturn);

                if (pollingResponse.Success)
                {
                    foreach (var formSubmissionDto in pollingResponse.FormSubmissions)
                    {
                        ProcessUpdate(payloadContext, formSubmissionDto);
                    }
                }
                else
                {
                    PollingErrorInResponse(payloadContext, pollingResponse.ErrorMessage);
                }
            }
            catch (Exception e)
                when(e is ArgumentException || e is JsonException)
            {
                // Only argument and JSON exceptions are caught and logged; any other exception
                // propagates to the caller. A caught exception thrown while updating one
                // submission stops the loop, so the remaining submissions in that response are not
                // processed.
                Logger.Instance().Error($"{InstanceId} ProcessSuccessPollResult Error", e);
            }
        }

        /// <summary>
        /// payloadContext is accepted but not used; only the submission is forwarded.
        /// </summary>
        private void ProcessUpdate(PayloadContext payloadContext,
            FormSubmission formSubmissionDto)
        {
            _formSubmissionUpdate.Update(formSubmissionDto);
        }
    }
}
