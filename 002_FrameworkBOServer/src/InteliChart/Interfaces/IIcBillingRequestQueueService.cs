/*
 * Queues billing requests. Enqueue takes either a raw parameter string or any DTO of type T, with
 * maxRetryAttempts defaulting to 3. GetRequestsNotProcessed defaults maxRequests to 50.
 * ApplyResult records an outcome on one queue entry, and Purge defaults to 90 retention days.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IIcBillingRequestQueueService
    {
        void Enqueue(ObjectContext objectContext, string requestName, string requestParameters, int maxRetryAttempts = 3);
        void Enqueue<T>(ObjectContext objectContext, string requestName, T requestParameterDto, int maxRetryAttempts = 3);
        IList<IcBillingRequestQueue> GetRequestsNotProcessed(ObjectContext objectContext, int maxRequests = 50);
        void ApplyResult(IcBillingRequestQueue request, ApplyResultOptions options);
        void Purge(int queueRetentionDays = 90);
    }
}
