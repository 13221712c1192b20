/*
 * Shared payload operations. ProcessPayloadContexts takes an InteliChartSendResultDetails and
 * returns one, and accepts an optional PayloadPostSendCallback that defaults to null. The three
 * date methods share the requiresTransactedIdentifier flag. The out-of-date lists are generic over
 * the row type and are selected by payload name, by view name, or in a group-by form, and
 * GetMaxPayloadSendLimit returns an int.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Util;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IPayloadBaseService
    {
        InteliChartSendResultDetails ProcessPayloadContexts(InteliChartSendResultDetails sendResultDetails, bool requiresTransactedIdentifier, PayloadPostSendCallback callback = null);
        void UpdateReviewDate(PayloadContext payloadContext, DateTime transmittedDateTime, bool requiresTransactedIdentifier);
        void RecordReviewDate(PayloadContext payloadContext, DateTime transmittedDateTime, bool requiresTransactedIdentifier);
        void DeleteReviewDate(PayloadContext payloadContext, bool requiresTransactedIdentifier);
        List<T> GetOutOfDateList<T>(string sendablePayload);
        List<T> GetOutOfDateListForView<T>(string viewName);
        List<T> GetOutOfDateListGroupBy<T>(string sendablePayload);
        int GetMaxPayloadSendLimit();
    }
}
