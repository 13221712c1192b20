/*
 * Provides a shared loop for payload builders that map a list of records one at a time, so that
 * one failing record does not stop the rest. Subclasses implement MapAndAddPayload to add a
 * context for a record, and CreateAndAddPayloadFailure to add a rejected context when mapping
 * throws. Both write to the same InteliChartSendResultDetails.PayloadContexts list. After each
 * successful mapping, the loop tags the newest context with its position in the batch. A failure
 * is recorded as a rejected context and then reported to the logger, the IC message log and
 * ErrorReport.
 */
using System;
using System.Collections.Generic;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util;
using Newtonsoft.Json;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public abstract class PayloadsBaseWithLoopErrorHandling : PayloadsBase
    {
        protected readonly IInteliChartIcMessageLogger _inteliChartIcMessageLogger;

        public abstract void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject);

        public abstract void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject);

        protected PayloadsBaseWithLoopErrorHandling(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService, IInteliChartLogger logger,
            IInteliChartIcMessageLogger inteliChartIcMessageLogger) : base(dbContextProvider,
            payloadBaseService, logger)
        {
            _inteliChartIcMessageLogger = inteliChartIcMessageLogger;
        }

        /// <summary>
        /// Loops through a list and calls MapAndAddPayload with each item.
        /// </summary>
        public virtual void MapAndAddPayloads<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, List<T> viewObjects)
        {
            // A null or empty list returns at once, without touching srd.
            if (viewObjects == null || viewObjects.Count == 0)
            {
                return;
            }

            // The count is read once so the counter reads "n of total" against the list as it was
            // passed in.
            var count = viewObjects.Count;
            for (var i = 0; i < count; i++)
            {
                var viewObject = viewObjects[i];
                try
                {
                    MapAndAddPayload(icProcessorDto, icDeleteProcessorDto, srd, viewObject);
                    // This tags the last context in srd, on the assumption that MapAndAddPayload
                    // just appended one. If it appended none, the previous record's context gets
                    // the tag. An exception thrown here is also caught below, so a record can end
                    // up with both its payload and a failure context.
                    AddPayloadCountToDiagnosticMessage(srd.PayloadContexts, i + 1, count);
                }
                catch (Exception ex)
                {
                    HandleMapPayloadException(ex, icProcessorDto, icDeleteProcessorDto, srd, viewObject);
                }
            }
        }

        /// <summary>
        /// This gives us a log breadcrumb if we have to debug a message that was created in a loop. Example order set are going 
        /// to have multiple linked orders created.
        /// </summary>
        private static void AddPayloadCountToDiagnosticMessage(IList<PayloadContext> payloadContexts, int currentIndex, int totalCount)
        {
            if (payloadContexts == null || payloadContexts.Count == 0)
            {
                return;
            }

            var last = payloadContexts[payloadContexts.Count - 1];
            var message = $" Payload Number({currentIndex}/{totalCount})";
            // The suffix starts with a space and is joined with one more. For a 3-item batch, item
            // 2 turns "Pathology Result ..." into "Pathology Result ...  Payload Number(2/3)", and
            // an empty message becomes " Payload Number(2/3)".
            last.DiagnosticMessage = string.IsNullOrEmpty(last.DiagnosticMessage) ? message : last.DiagnosticMessage + " " + message;
        }

        /// <summary>
        /// Called when an exception is encountered while attempting to map the payload.
        /// </summary>
        protected virtual void HandleMapPayloadException<T>(Exception ex, IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, 
            InteliChartSendResultDetails srd, T failedViewObject)
        {
            // Any exception from the subclass failure builder is swallowed, so the logging and
            // reporting below still run for the original exception.
            try
            {
                CreateAndAddPayloadFailure(icProcessorDto, icDeleteProcessorDto, srd, failedViewObject);
                //CreateAndAddPayloadFailure knows how to add the payload context to the send result details, so don't need to do it here.
            }
            catch
            {
            }
            // The whole record is serialized into the log text so the failing input can be
            // inspected later.
            var objectDump = failedViewObject != null ? JsonConvert.SerializeObject(failedViewObject) : "null object";
            var message = $"InteliChartJobRunner Exception processing payload {icProcessorDto.SendablePayload}. Object dump: {objectDump}";
            _logger.Instance().Error(message, ex);
            _inteliChartIcMessageLogger.WriteExceptionToIcMessageLog(icProcessorDto.SendablePayload, ex, message, "Exception");
            // Builds a fresh DBContext from the provider's server and database for the error
            // report.
            ErrorReport.ReportException(new DBContext(_dbContextProvider.DBContext.Server, _dbContextProvider.DBContext.Database), ex, new System.Diagnostics.StackTrace(true), "InteliChart Processing Error", null, message);
        }
    }
}
