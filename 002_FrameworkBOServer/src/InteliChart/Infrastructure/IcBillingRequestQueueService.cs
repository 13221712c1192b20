/*
 * Keeps a database-backed queue of billing requests. Callers add entries with Enqueue, a processor
 * reads pending rows through GetRequestsNotProcessed and reports each outcome through ApplyResult,
 * and Purge removes old rows. Enqueue and GetRequestsNotProcessed work on an object context the
 * caller supplies, while Purge opens and disposes its own. ApplyResult only changes fields on the
 * entity it is given, so the caller must save that entity's context for the outcome to be stored.
 */
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public class IcBillingRequestQueueService : IIcBillingRequestQueueService
    {
        /// <summary>
        /// Source of the object context that Purge creates for itself; the other methods use the
        /// caller's context instead.
        /// </summary>
        private readonly IAppServerDbContext _dbContextProvider;

        public IcBillingRequestQueueService(IAppServerDbContext dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        public void Enqueue(
            Neo.Core.ObjectContext objectContext,
            string requestName,
            string requestParameters,
            int maxRetryAttempts
        )
        {
            // A blank or whitespace-only name is rejected before any entity exists, so no unnamed
            // row can be created.
            if (String.IsNullOrWhiteSpace(requestName))
                throw new ArgumentNullException("requestName");

            // The new entry starts pending: not processed, not failed and with zero attempts,
            // which is the state ApplyResult counts up from.
            var queueEntry = objectContext.CreateObject<IcBillingRequestQueue>();

            queueEntry.Name = requestName;
            queueEntry.RequestParameters = requestParameters;
            queueEntry.IsFailed = false;
            queueEntry.IsProcessed = false;
            queueEntry.RetryAttempts = 0;
            // MaxRetryAttempts is stored as a short, so the limit passed in must fit that range.
            queueEntry.MaxRetryAttempts = (short)maxRetryAttempts;
            // The caller's context is saved at once, so the entry is stored before Enqueue
            // returns.
            objectContext.SaveChanges();
        }

        public void Enqueue<T>(
            Neo.Core.ObjectContext objectContext,
            string requestName,
            T requestDto,
            int maxRetryAttempts
        )
        {
            // The DTO is queued as its JSON text. If serialization throws a JsonException, nothing
            // is queued and the caller is not told.
            try
            {
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(requestDto);
                Enqueue(objectContext, requestName, json, maxRetryAttempts);
            }
            catch (Newtonsoft.Json.JsonException)
            {
            }
        }

        public IList<IcBillingRequestQueue> GetRequestsNotProcessed(Neo.Core.ObjectContext objectContext, int maxRequests)
        {
            // Runs the stored query with @MaxRequests as the row limit and copies the typed result
            // into a list.
            return (objectContext.FetchEntityList(
                    "GetBillingRequestQueueNotProcessed",
                    "@MaxRequests", maxRequests
                ) as Neo.Core.IEntityObjectList<IcBillingRequestQueue>
            ).ToList();
        }

        public void ApplyResult(IcBillingRequestQueue request, ApplyResultOptions options)
        {
            if (request == null)
                throw new ArgumentNullException("request");

            if (options == null)
                throw new ArgumentNullException("options");

            // The attempt is counted before the limit check below. With MaxRetryAttempts 3, a
            // plain failure on the first and second calls leaves the entry pending (1 < 3, 2 < 3),
            // and the third call marks it failed (3 is not < 3).
            request.RetryAttempts += 1;

            if (!String.IsNullOrWhiteSpace(options.DiagnosticMessage))
                request.DiagnosticMessage = options.DiagnosticMessage;

            // The processed date is stamped on every call, including failures that stay pending
            // for another try.
            request.ProcessedDate = DateTime.Now;
            if (options.IsProcessed)
            {
                request.IsProcessed = true;
                request.IsFailed = false;
                // Success clears any error left by earlier failed attempts.
                request.Error = null;
            }
            else
            {
                if (!String.IsNullOrWhiteSpace(options.Error))
                    request.Error = options.Error;

                // IsFailed in the options forces a final failure at once, whatever the attempt
                // count.
                if (!options.IsFailed && request.RetryAttempts < request.MaxRetryAttempts)
                    return;

                request.IsProcessed = false;
                request.IsFailed = true;
            }
        }

        public void Purge(int queueRetentionDays)
        {
            // Zero or negative retention turns purging off without touching the database.
            if (queueRetentionDays <= 0)
                return;

            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("IcBillingRequestQueueService"))
            {
                // The stored command receives the retention period in days as @DeleteDays.
                var command = new Neo.Database.DbObjectContextCommand("IcBillingRequestQueueTruncate");
                command.AddParameter("@DeleteDays", queueRetentionDays);
                objectContext.ExecuteNonQuery(command);
                objectContext.SaveChanges();
            }
        }
    }
}
