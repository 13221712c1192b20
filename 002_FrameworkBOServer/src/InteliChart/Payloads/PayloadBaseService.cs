/*
 * Sends a batch of prepared payload contexts to InteliChart one at a time, counts the outcomes,
 * records a review date for each context, and reads out-of-date rows through configured SQL.
 * ProcessPayloadContexts drives the loop. For each context it may stop on a pause flag, then sends
 * the context through ProcessSinglePayload and copies its result onto the batch details. It stops
 * at the first failure and otherwise runs the caller's post-send callback. The review-date methods
 * forward to the review date service. The out-of-date readers take query text and a timeout from
 * the query definitions and run the query against the server and database of the current DB
 * context.
 */
using SqlHelper = cyviRix.FrameworkBO.Util.InteliChart.SqlHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.InteliChart.Payloads;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Payloads;

public class PayloadBaseService(
    IAppServerDbContext dbContextProvider,
    IIcOutOfDateQueryDefinitions outOfDateQueryDefinitions,
    IInteliChartWebClient inteliChartWebClient,
    IIcReviewDateService reviewDateService,
    IInteliChartLogger logger)
    : IPayloadBaseService
{
    private readonly IIcOutOfDateQueryDefinitions _outOfDateQueryDefinitions = outOfDateQueryDefinitions;
    private readonly IInteliChartWebClient _inteliChartWebClient = inteliChartWebClient;
    protected readonly IIcReviewDateService ReviewDateService = reviewDateService;
    protected readonly IAppServerDbContext DbContextProvider = dbContextProvider;
    protected readonly IInteliChartLogger Logger = logger;

    /// <summary>
    /// Returns the same details object it received, with SendResult set from the last processed
    /// payload, or null when the job is found paused. An empty PayloadContexts list returns at
    /// once, without opening a context or logging.
    /// </summary>
    public InteliChartSendResultDetails ProcessPayloadContexts(InteliChartSendResultDetails sendResultDetails,
        bool requiresTransactedIdentifier, PayloadPostSendCallback callback)
    {
        if (sendResultDetails.PayloadContexts.Count == 0)
        {
            return sendResultDetails;
        }

        var payloadCounts = new PayloadProcessCounts();
        // One timestamp is taken before the loop, so every payload in this batch gets the same
        // transmitted time for its review date.
        var transmitDateTime = DateTime.UtcNow;

        // This context is used only by the pause check, and it is disposed when the method
        // returns, including on the early null return.
        using var oc = DbContextProvider.GetDefaultObjectContext("PayloadsBase.ProcessPayloadContexts");

        Logger.Instance().InfoFormat("Processing {0} payload count: {1}.", sendResultDetails.SendablePayload,
            sendResultDetails.PayloadContexts.Count);

        foreach (var payload in sendResultDetails.PayloadContexts)
        {
            // Incremented before the pause check, so the check sees 1-based positions: with 45
            // payloads, it runs just before payloads 20 and 40 are sent.
            payloadCounts.SentCount += 1;

            if (ShouldPauseJob(payloadCounts.SentCount, oc))
            {
                // Payloads already sent keep their results and review dates; the caller gets null
                // instead of the details.
                return null;
            }

            ProcessSinglePayload(payload, transmitDateTime, requiresTransactedIdentifier, payloadCounts);
            // Overwritten on each pass, so after the loop it holds the result of the last payload
            // processed, including the one that caused a break.
            sendResultDetails.SendResult = payload.SendResult;

            // Stop if the payload failed; a result of None is not treated as a failure.
            if (payload.SendResult != SendResponseResultType.Success &&
                payload.SendResult != SendResponseResultType.None)
            {
                break;
            }

            // Reached only for Success or None, so a failed payload never gets its callback. A
            // callback exception is logged and does not stop the loop.
            TryInvokeCallback(callback, payload);
        }

        Logger.Instance()
            .DebugFormat(
                "Send Payload COMPLETE: {0} Send Count {1} Success Count {2} Failure Count {3} SetLocalRejected Count {4} SendResult {5}",
                sendResultDetails.SendablePayload, payloadCounts.SentCount, payloadCounts.SuccessCount,
                payloadCounts.FailureCount, payloadCounts.RejectCount, sendResultDetails.SendResult);

        return sendResultDetails;
    }

    /// <summary>
    /// The pause flag is read from the database only on every 20th payload, so there is at most one
    /// query per 20 sends.
    /// </summary>
    private bool ShouldPauseJob(int count, ObjectContext oc)
    {
        if (count % 20 == 0 && IcSuspendService.IsInteliChartPaused(oc))
        {
            Logger.Instance().Error("InteliChart is Paused, Sending of Payloads stopped.");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only accepted contexts are sent; the others just add to the reject count. The review date is
    /// updated in both cases, so a rejected or failed payload is still stamped with
    /// transmitDateTime.
    /// </summary>
    private void ProcessSinglePayload(PayloadContext payload,
        DateTime transmitDateTime,
        bool requiresTransactedIdentifier,
        PayloadProcessCounts counts)
    {
        if (payload.IsAccepted)
        {
            payload.SendResult = _inteliChartWebClient.SendPayload(payload, false);
            if (payload.SendResult == SendResponseResultType.Success)
            {
                counts.SuccessCount++;
            }
            else
            {
                counts.FailureCount++;
            }
        }
        else
        {
            counts.RejectCount++;
        }

        UpdateReviewDate(payload, transmitDateTime, requiresTransactedIdentifier);
    }

    /// <summary>
    /// A null callback does nothing and counts as success.
    /// </summary>
    private bool TryInvokeCallback(PayloadPostSendCallback callback, PayloadContext payload)
    {
        try
        {
            callback?.Invoke(payload);
            return true;
        }
        catch (Exception ex)
        {
            Logger.Instance()
                .Error(payload.MessageName + " PayloadPostSendCallback failed " + payload.DiagnosticMessage, ex);
            return false;
        }
    }

    public void UpdateReviewDate(PayloadContext payloadContext, DateTime transmittedDateTime,
        bool requiresTransactedIdentifier)
    {
        ReviewDateService.UpdateReviewDate(payloadContext, transmittedDateTime, requiresTransactedIdentifier);
    }

    public void RecordReviewDate(PayloadContext payloadContext, DateTime transmittedDateTime,
        bool requiresTransactedIdentifier)
    {
        ReviewDateService.RecordReviewDate(payloadContext, transmittedDateTime, requiresTransactedIdentifier);
    }

    public void DeleteReviewDate(PayloadContext payloadContext, bool requiresTransactedIdentifier)
    {
        ReviewDateService.DeleteReviewDate(payloadContext, requiresTransactedIdentifier);
    }

    /// <summary>
    /// A null query for the payload name yields an empty list, and no SQL is run.
    /// </summary>
    public List<T> GetOutOfDateList<T>(string sendablePayload)
    {
        var sql = _outOfDateQueryDefinitions.GetOutOfDateQuery(sendablePayload);
        var timeout = _outOfDateQueryDefinitions.GetQueryTimeoutInSeconds();
        if (sql != null)
        {
            return SqlHelper.SelectSingleResultSet<T>(sql, GetDBNames(), timeout);
        }

        return [];
    }

    /// <summary>
    /// Looks up the query by view name instead of payload name; the timeout comes from the same
    /// setting as the other readers.
    /// </summary>
    public List<T> GetOutOfDateListForView<T>(string viewName)
    {
        var sql = _outOfDateQueryDefinitions.GetOutOfDateQueryForView(viewName);
        var timeout = _outOfDateQueryDefinitions.GetQueryTimeoutInSeconds();
        return SqlHelper.SelectSingleResultSet<T>(sql, GetDBNames(), timeout);
    }

    public List<T> GetOutOfDateListGroupBy<T>(string sendablePayload)
    {
        var sql = _outOfDateQueryDefinitions.GetOutOfDateQueryFromViewGroupBy(sendablePayload);
        var timeout = _outOfDateQueryDefinitions.GetQueryTimeoutInSeconds();
        if (sql != null)
        {
            return SqlHelper.SelectSingleResultSet<T>(sql, GetDBNames(), timeout);
        }

        return [];
    }

    public int GetMaxPayloadSendLimit()
    {
        return _outOfDateQueryDefinitions.GetMaxPayloadSendLimit();
    }

    /// <summary>
    /// Host and database name of the current DB context, passed with each query to SqlHelper.
    /// </summary>
    private (string databaseHost, string databaseName) GetDBNames()
    {
        return (DbContextProvider.DBContext.Server, DbContextProvider.DBContext.Database);
    }

    /// <summary>
    /// Per-call tallies used only for the completion log line. RejectCount counts contexts that
    /// were not accepted and so were never sent.
    /// </summary>
    private class PayloadProcessCounts
    {
        public int SentCount { get; set; }
        public int SuccessCount { get; set; }
        public int FailureCount { get; set; }
        public int RejectCount { get; set; }
    }
}
