/*
 * Declares a background task queue keyed by processor name. Callers enqueue parameters as an
 * IcCallbackEventRequestDto, a raw string or a generic DTO, synchronously or asynchronously.
 * Priority is optional and the retry limit defaults to 1. Unsent tasks are read back with
 * GetTasksNotSent, optionally priority only, and each outcome is recorded with UpdateTask.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AppService.Core.Models.InteliChart;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.InteliChart.ClientServices
{
    public interface IIcBackgroundTaskQueueService
    {
        Task<CommandResult> EnqueueAsync(ObjectContext objectContext, string processorName, IcCallbackEventRequestDto parameters, bool isPriority = false,
            int maxRetryAttempts = 1);
        /// <summary>
        /// incrementRetryCount and isSent both default to true and error to null, so a call with
        /// only the task and isSuccess passes those values.
        /// </summary>
        void UpdateTask(IcBackgroundTaskQueue task, bool isSuccess, string error = null, bool incrementRetryCount = true, bool isSent = true);
        IEnumerable<IcBackgroundTaskQueue> GetTasksNotSent(ObjectContext objectContext, bool onlyPriority = false);
        Task<CommandResult> EnqueueAsync(ObjectContext objectContext, string processorName, string parameters, bool isPriority = false, int maxRetryAttempts = 1);
        CommandResult Enqueue(ObjectContext objectContext, string processorName, string parameters, bool isPriority = false, int maxRetryAttempts = 1);
        CommandResult Enqueue<T>(ObjectContext objectContext, string processorName, T parameterDto, bool isPriority = false, int maxRetryAttempts = 1);
    }
}
