/*
 * Uploads a metric under one of two identities. Each method first gets an access token for its
 * identity from the identity service, then passes the metric and token to the metrics API
 * repository. A failed token lookup is returned as is and no HTTP call is made; otherwise the
 * result of the post is returned.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Metrics;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO;
using Neo.Core;
using System;
using System.Threading.Tasks;

namespace FrameworkBO.Server.Repositories.Metrics
{
    public class MetricsRepository : cyviRix.FrameworkBO.WebServices.RestClients.Interfaces.IMetricsRepository
    {
        private readonly FrameworkBO.Server.Interfaces.Identity.IIdentityService _identityService;

        private readonly IMetricsApiRepository _metricsApiRepository;
        protected IAppServerDbContext _dbContext;

        public MetricsRepository(FrameworkBO.Server.Interfaces.Identity.IIdentityService identityService, IMetricsApiRepository metricsApiRepository) 
        {
            _identityService = identityService;
            _metricsApiRepository = metricsApiRepository;
        }

        public async Task<CommandResult> UploadDralanoMetric(ObjectContext objectContext, MetricDto metric)
        {
            // The same objectContext serves both the token lookup and the post.
            CommandResult<string> getTokenResult = await _identityService.GetDralanoIdentityAccessToken(objectContext);
            // The typed failure object itself is returned as a plain CommandResult, so its error
            // reaches the caller.
            if (getTokenResult.IsFailure) { return getTokenResult; }
            var result = await _metricsApiRepository.PostMetric(objectContext, metric, getTokenResult.Result);
            return result;
        }


        public async Task<CommandResult> UploadTelehealthMetric(ObjectContext objectContext, MetricDto metric)
        {
            // Same flow as UploadDralanoMetric, but with the telehealth identity token.
            CommandResult<string> getTokenResult = await _identityService.GetTelehealthIdentityAccessToken(objectContext);
            if (getTokenResult.IsFailure) { return getTokenResult; }
            var result = await _metricsApiRepository.PostMetric(objectContext, metric, getTokenResult.Result);
            return result;
        }
    }
}
