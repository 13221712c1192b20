/*
 * Runs one batch job. It loads the message-source configuration and the AI linking configuration,
 * sets up rate limiters from them, runs the download orchestration to completion, and records
 * usage metrics from the shared document statistics. Processing counters live in the static
 * AidlDocumentStats, so Run resets them first and reads them only after orchestration finishes. If
 * either configuration fails to load, the job stops before limiters, orchestration or metrics.
 */
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2;
using FrameworkBO.Server.AiDocumentLinking.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.HttpUtil;
using FrameworkBO.Server.Interfaces.AiDocumentLinking;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.FrameworkBO.Interfaces.Util.HttpUtil;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;
using Neo.Core;

namespace FrameworkBO.Server.AiDocumentLinking.Kno2Documents;

public class AidlKno2DocumentJobRunner : IAidlKno2DocumentJobRunner
{
    private readonly IAppServerDbContext _dbContextProvider;
    private readonly IAiDocumentLinkingLogger _logger;
    private readonly IUsageMetricService _usageMetricService;
    private readonly IAidlKno2MessageDownloadOrchestrator _messageDownloadOrchestrator;
    private readonly IAidlKno2Config _knowConfig;
    private readonly ISlidingTokenBucketRateLimiterFactory _rateLimiterFactory;
    private readonly IAidlConfig _aidlConfig;


    public AidlKno2DocumentJobRunner(
        IAppServerDbContext dbContextProvider,
        IAiDocumentLinkingLogger logger,
        IUsageMetricService usageMetricService,
        IAidlKno2MessageDownloadOrchestrator aidlKno2MessageDownloadOrchestrator,
        IAidlKno2Config aidlKno2Config,
        ISlidingTokenBucketRateLimiterFactory rateLimiterFactory,
        IAidlConfig aidlConfig)
    {
        _dbContextProvider = dbContextProvider;
        _logger = logger;
        _usageMetricService = usageMetricService;
        _messageDownloadOrchestrator = aidlKno2MessageDownloadOrchestrator;
        _knowConfig = aidlKno2Config;
        _rateLimiterFactory = rateLimiterFactory;
        _aidlConfig = aidlConfig;
    }

    public void Run()
    {
        // This must come before orchestration, because UpdateUsageMetrics reads the same static
        // counters at the end of the run.
        AidlDocumentStats.Reset();
        using var objectContext =
            _dbContextProvider.GetDefaultObjectContext("Kno2DocumentLinkingJobRunner.Run");

        var config = _knowConfig.Load(objectContext);
        if (config == null) return;
        
        var aidlConfigDto = _aidlConfig.Load(objectContext);
        if (aidlConfigDto == null) return;
        
        SetupRateLimiters(config, aidlConfigDto);

        // Blocking on Result makes Run synchronous, and the orchestration's return value is
        // discarded. A failure surfaces as an AggregateException, which skips the metrics update
        // and SaveChanges that follow.
        _ =  _messageDownloadOrchestrator.OrchestrateAsync(config, aidlConfigDto).Result;
        
        UpdateUsageMetrics(objectContext);
        objectContext.SaveChanges();
    }
    
    /// <summary>
    /// Writes three counters under the same category, and each is written as 0 when Stats is null.
    /// The "Documents Successfully Matched" metric is fed by MessagesCreated.
    /// </summary>
    private void UpdateUsageMetrics(ObjectContext objectContext)
    {
        _usageMetricService.UpdateUsageMetric(
            objectContext, 
            "AI Document Linking", 
            "Documents Processed",
            AidlDocumentStats.Stats?.DocumentsProcessed ?? 0
            );
        _usageMetricService.UpdateUsageMetric(
            objectContext,
            "AI Document Linking", 
            "Documents Successfully Matched",
            AidlDocumentStats.Stats?.MessagesCreated ?? 0
            );
        _usageMetricService.UpdateUsageMetric(
            objectContext,
            "AI Document Linking",
            "Number of Tokens Used",
            AidlDocumentStats.Stats?.TokenStats.TotalTokens ?? 0
            );
    }
    
    /// <summary>
    /// Registers three limiter clients on every run, so their settings follow the configuration
    /// just loaded. Two come straight from the product parameters; the third is built from the AI
    /// linking settings and keyed by its ClientId.
    /// </summary>
    public void SetupRateLimiters(AidlKno2ConfigDto kno2ConfigDto, AidlConfigDto aidlConfigDto )
    {
        _rateLimiterFactory.CreateOrUpdateClient(kno2ConfigDto.ProductParameters.AccessTokenRateLimiting);
        _rateLimiterFactory.CreateOrUpdateClient(kno2ConfigDto.ProductParameters.MessageRateLimiting);
        // The requests per interval and the interval length come from the configuration, while the
        // bucket count, the delay token count and the maximum delayed tokens are fixed here.
        var aidlRateParams = new RateLimitingParametersDto(
            requestCount: aidlConfigDto.RequestsPerInterval, 
            interval: aidlConfigDto.InternalInSeconds, 
            bucketCount: 0, 
            numTokensForDelayResponse: 0, 
            maxTokensForDelayed: 180, 
            key:aidlConfigDto.ClientId);
        _rateLimiterFactory.CreateOrUpdateClient(aidlRateParams);
    }
}
