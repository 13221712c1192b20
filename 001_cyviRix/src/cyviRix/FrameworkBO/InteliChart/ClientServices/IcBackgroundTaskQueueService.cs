/*
 * Records work items in a background task queue and reads back the ones still waiting to be
 * processed. Every enqueue overload rejects an empty processor name, creates an
 * IcBackgroundTaskQueue object in the caller's ObjectContext as not sent, not successful and with
 * zero retries, and saves the context before returning. A processor then takes tasks from
 * GetTasksNotSent and records each outcome with UpdateTask. UpdateTask only changes fields in
 * memory, so the caller must save the context for the outcome to persist.
 */
using AppService.Core.Models.InteliChart;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.InteliChart.ClientServices
{
    public class IcBackgroundTaskQueueService : IIcBackgroundTaskQueueService
    {
        public async Task<CommandResult> EnqueueAsync(ObjectContext objectContext, string processorName,
            IcCallbackEventRequestDto parameters, bool isPriority = false, int maxRetryAttempts = 1)
        {
            // Null and empty names both fail here, before any object is created, so nothing is
            // added to the context.
            if (string.IsNullOrEmpty(processorName))
                return CommandResult.Failure("Processor Name cannot be null.");

            var msg = objectContext.CreateObject<IcBackgroundTaskQueue>();
            msg.ProcessorName = processorName;
            // A null DTO leaves ProcessorParameters null instead of the JSON text "null".
            msg.ProcessorParameters = SerializeParameters(parameters);
            msg.IsSuccessful = false;
            msg.IsSent = false;
            msg.RetryAttempts = 0;
            // The narrowing cast keeps only the low 16 bits in an unchecked context, so 40000
            // would be stored as -25536.
            msg.MaxRetryAttempts = (short)maxRetryAttempts;
            msg.IsPriority = isPriority;

            await objectContext.SaveChangesAsync(true, 30, null);
            return CommandResult.Success();
        }


        public async Task<CommandResult> EnqueueAsync(ObjectContext objectContext, string processorName,
            string parameters, bool isPriority = false, int maxRetryAttempts = 1)
        {
            if (string.IsNullOrEmpty(processorName))
                return CommandResult.Failure("Processor Name cannot be null.");

            var msg = objectContext.CreateObject<IcBackgroundTaskQueue>();
            msg.ProcessorName = processorName;
            msg.ProcessorParameters = parameters;
            msg.IsSuccessful = false;
            msg.IsSent = false;
            msg.RetryAttempts = 0;
            msg.MaxRetryAttempts = (short)maxRetryAttempts;
            msg.IsPriority = isPriority;

            await objectContext.SaveChangesAsync(true, 30, null);
            return CommandResult.Success();
        }


        public CommandResult Enqueue(ObjectContext objectContext, string processorName,
            string parameters, bool isPriority = false, int maxRetryAttempts = 1)
        {
            if (string.IsNullOrEmpty(processorName))
                return CommandResult.Failure("Processor Name cannot be null.");

            var msg = objectContext.CreateObject<IcBackgroundTaskQueue>();
            msg.ProcessorName = processorName;
            msg.ProcessorParameters = parameters;
            msg.IsSuccessful = false;
            msg.IsSent = false;
            msg.RetryAttempts = 0;
            msg.MaxRetryAttempts = (short)maxRetryAttempts;
            msg.IsPriority = isPriority;

            objectContext.SaveChanges();
            return CommandResult.Success();
        }

        /// <summary>
        /// Serializes any DTO to JSON and hands it to the synchronous string overload. Because that
        /// call is inside the try, errors from saving are also turned into a failure result
        /// carrying the exception message.
        /// </summary>
        public CommandResult Enqueue<T>(ObjectContext objectContext, string processorName,
            T parameterDto, bool isPriority = false, int maxRetryAttempts = 1)
        {
            try
            {
                var json = JsonConvert.SerializeObject(parameterDto);
                return Enqueue(objectContext, processorName, json, isPriority, maxRetryAttempts);
            }
            catch (Exception e)
            {
                return CommandResult.Failure(e.Message);
            }
        }

        /// <summary>
        /// By default each call counts as one attempt. The error text is written only on failure,
        /// so a later success leaves an earlier error in place. The sent date uses local time.
        /// </summary>
        public void UpdateTask(IcBackgroundTaskQueue task, bool ssSuccessful, string error, bool incrementRetryCount = true, bool isSent = true)
        {
            task.IsSent = isSent;
            task.IsSuccessful = ssSuccessful;
            task.SentDate= DateTime.Now;

            if (incrementRetryCount)
                task.RetryAttempts += 1;

            if(!task.IsSuccessful)
                task.Error = error;
        }

        /// <summary>
        /// Sent and priority conditions go into the fetch qualifier, while the retry limit is
        /// applied with LINQ on the fetched result.
        /// </summary>
        public IEnumerable<IcBackgroundTaskQueue> GetTasksNotSent(ObjectContext objectContext, bool onlyPriority = false)
        {
            var fetch = new FluentDynamicQualifier();
            fetch.AppendCondition("IsSent", DynamicQualifier.ComparisonType.Equal, false);

            if (onlyPriority)
                fetch.AppendCondition("IsPriority", DynamicQualifier.ComparisonType.Equal, true);

            var fs = new FetchSpecification<IcBackgroundTaskQueue>() { Qualifier = fetch.Qualifier };
            var query = objectContext.GetObjects<IcBackgroundTaskQueue>(fs);

            // With MaxRetryAttempts 1, a task at 0 retries is returned. After one UpdateTask it
            // has 1 retry and is excluded, even if it was updated with isSent false.
            return query.Where(x => x.RetryAttempts < x.MaxRetryAttempts);
        }

        #region Private Methods

        private static string SerializeParameters(IcCallbackEventRequestDto parameters)
        {
            if (parameters != null)
                return JsonConvert.SerializeObject(parameters);

            return null;
        }

        #endregion
    }
}
