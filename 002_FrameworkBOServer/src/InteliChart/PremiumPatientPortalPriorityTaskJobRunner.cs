/*
 * Works through queued background tasks that have not been sent yet, grouped by processor name so
 * each name is resolved once per group. The runner first looks up a name as a polling processor,
 * then as a request processor. If neither lookup succeeds, the runner marks only the first task of
 * the group and logs an error. Each task's outcome is written back through UpdateTask and saved
 * through the single object context opened at the start of Run.
 */
using Exceptions = cyviRix.Framework.Exceptions;
using System.Linq;
using System.Runtime.ExceptionServices;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.InteliChart.ClientServices;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.Interfaces.InteliChart;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using Newtonsoft.Json;
using HttpRequestMessage = System.Net.Http.HttpRequestMessage;
using HttpResponseMessage = System.Net.Http.HttpResponseMessage;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart
{
    /// <summary>
    /// Checks the IcBackgroundTaskQueues and creates tasks for the appropriate
    /// processor.  This task runs queued priority tasks and is run at the time
    /// the task is inserted into the queue.
    /// </summary>
    public class PremiumPatientPortalPriorityTaskJobRunner : IPremiumPatientPortalPriorityTaskJobRunner
    {
        private readonly IIcBackgroundTaskQueueService _backgroundTaskQueueService;
        private readonly IAppServerDbContext _appServerDbContext;
        private readonly IInteliChartPollingProcessorFactory _pollingProcessorFactory;
        private readonly IPollingProcessorService _pollingProcessorService;
        private readonly IInteliChartRequestProcessorFactory _requestProcessorFactory;
        private readonly IRequestProcessorService _requestProcessorService;
        private readonly IInteliChartLogger _logger;

        public PremiumPatientPortalPriorityTaskJobRunner(
            IIcBackgroundTaskQueueService backgroundTaskQueueService,
            IAppServerDbContext appServerDbContext,
            IPollingProcessorService pollingProcessorService,
            IInteliChartPollingProcessorFactory pollingProcessorFactory,
            IInteliChartRequestProcessorFactory requestProcessorFactory,
            IRequestProcessorService requestProcessorService, IInteliChartLogger logger)
        {
            _backgroundTaskQueueService = backgroundTaskQueueService;
            _appServerDbContext = appServerDbContext;
            _pollingProcessorFactory = pollingProcessorFactory;
            _pollingProcessorService = pollingProcessorService;
            _requestProcessorFactory = requestProcessorFactory;
            _requestProcessorService = requestProcessorService;
            _logger = logger;
        }

        public void Run(bool onlyPriority = false)
        {
            // The object context lives for the whole run; every task is loaded, updated and saved
            // through it, and it is disposed when Run returns or throws.
            using var oc = _appServerDbContext.GetDefaultObjectContext(TraceLocationService.TraceLocation(), null);
            // Grouping by ProcessorName means tasks named A, A, B give two groups, so each factory
            // is called at most twice.
            var tasks = _backgroundTaskQueueService.GetTasksNotSent(oc, onlyPriority).GroupBy(x => x.ProcessorName);
            foreach (var tl in tasks)
            {
                var (processor, processorDto) = _pollingProcessorFactory.GetInstance(tl.Key);
                // The name counts as a polling processor only when both halves of the tuple are
                // non-null; otherwise control falls through to the request-processor lookup.
                if (processor != null && processorDto != null)
                {
                    // For SendOnce processors a single poll, without any task's
                    // ProcessorParameters, serves the whole group, and every task in the group
                    // gets that same result.
                    if (processor.SendOnce)
                    {
                        var result = _pollingProcessorService.Poll(processor, processorDto);
                        var task = tl;
                        foreach (var t in task)
                        {
                            UpdateTask(t, result);
                            // Saving after each task keeps the updates already made if a later
                            // task throws.
                            oc.SaveChanges(true, 30, null);
                        }
                    }
                    else
                    {
                        foreach (var task in tl)
                        {
                            // Processors that are not SendOnce are polled once per task, each with
                            // that task's own ProcessorParameters.
                            var result = _pollingProcessorService.Poll(processor, processorDto, task.ProcessorParameters);
                            UpdateTask(task, result);
                            oc.SaveChanges(true, 30, null);
                        }
                    }

                    // Skips the request-processor path and the group-level save, since every task
                    // in this group was already saved above.
                    continue;
                }

                var (requestProcessor, requestProcessorDto) = _requestProcessorFactory.GetInstance(tl.Key);
                if (requestProcessor == null || requestProcessorDto == null)
                {
                    // Only the first task of the group is updated, with false for both flags;
                    // other tasks with the same unknown name are left untouched.
                    _backgroundTaskQueueService.UpdateTask(tl.First(), false, string.Concat(tl.Key, " not found in Processors List"), false);
                    _logger.Instance().Error(tl.Key + " processor was not found");
                }
                else
                {
                    foreach (var task in tl)
                    {
                        // Unlike the polling path, request-processor results are not saved per
                        // task but once after the loop for the whole group.
                        var result = _requestProcessorService.Send(requestProcessor, requestProcessorDto, task.ProcessorParameters);
                        UpdateTask(task, result);
                    }
                }
                oc.SaveChanges(true, 30, null);
            }
        }

        /// <summary>
        /// Maps a result onto the queue service: the second argument is true only for Success, the
        /// raw reply text is passed on, and the last flag is false only for TryAgainLater. For
        /// example, NotAuthorized gives false, RawReturn, true.
        /// </summary>
        private void UpdateTask(IcBackgroundTaskQueue task, PayloadContext result)
        {
            _backgroundTaskQueueService.UpdateTask(task,
                result.SendResult == SendResponseResultType.Success,
                result.RawReturn,
                result.SendResult != SendResponseResultType.TryAgainLater);
        }
    }
}
