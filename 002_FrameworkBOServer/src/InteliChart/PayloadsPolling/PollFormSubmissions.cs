/*
 * Polls for form submissions and hands each returned submission to the form submission updater.
 * Unlike the sibling pollers, it opens no object context and calls no SaveChanges itself.
 */
using System;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Models.Forms;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using Neo.Core;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public class PollFormSubmissions : InteliChartPollingProcessorBase, IInteliChartPollingProcessor, IServiceInstanceWithInstanceId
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
                // A null or empty response ends processing without logging or recording any result
                // on the payload.
                if (string.IsNullOrEmpty(payloadContext.RawReturn))
                {
                    return;
                }
                var result = ConvertToDto<PollFormSubmissionsResponse>(payloadContext.RawReturn);
                // Success false goes to PollingErrorInResponse. An ArgumentException or
                // JsonException from the conversion or from any update is only logged, and the
                // submissions after it are not processed.
                if (result.Success)
                {
                    foreach (var updateDto in result.FormSubmissions)
                    {
                        ProcessUpdate(payloadContext, updateDto);
                    }
                }
                else
                {
                    PollingErrorInResponse(payloadContext, result.ErrorMessage);
                }
            }
            catch (Exception e) when (e is ArgumentException || e is JsonException)
            {
                Logger.Instance().Error($"{InstanceId} ProcessSuccessPollResult Error", e);
            }
        }

        private void ProcessUpdate(PayloadContext payloadContext, FormSubmission formSubmissionDto)
        {
            // The payload context is not passed on, so nothing the updater does is recorded on it
            // here.
            _formSubmissionUpdate.Update(formSubmissionDto);
        }
    }
}
