/*
 * Declares posting a MetricDto to the metrics API with a bearer token supplied by the caller. The
 * result comes back as a CommandResult.
 */
using AppService.Caching.InMemory;
using AppService.Core.Http;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using FrameworkBO.Server.Repositories.Metrics;

namespace FrameworkBO.Server.Interfaces.Metrics
{
    public interface IMetricsApiRepository
    {
        Task<CommandResult> PostMetric(ObjectContext objectContext, MetricDto metric, string bearer);
    }
}
