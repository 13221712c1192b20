/*
 * Declares posting a tutorial metric from a PostTutorialMetricDto. Unlike
 * IMetricsApiRepository.PostMetric, it takes no context or bearer token, so callers pass only the
 * DTO.
 */
using System;
using System.Threading.Tasks;
using AppService.Core.Models.FND.Metric;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.ProductParameters;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;
using FrameworkBO.Server.Metrics;

namespace FrameworkBO.Server.Interfaces.Metrics
{
    public interface IMetricsApiService
    {
        Task<CommandResult> PostTutorialMetric(PostTutorialMetricDto model);
    }
}
