/*
 * Abstract base for bill-pay payload builders. It adds two EasyPay product parameter lookups on
 * top of the loop-error-handling payload base, reading them through an injected product parameter
 * cache.
 */
using FrameworkBO.Server.Caching;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.Interfaces.Caching;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Neo.Database;
using static FrameworkBO.Server.InteliChart.Infrastructure.IcDefaultProductParameterValues;

namespace FrameworkBO.Server.InteliChart.Payloads;

public abstract class BillPayPayloadsBase : PayloadsBaseWithLoopErrorHandling
{
    private readonly IProductParameterCache _cache;

    protected BillPayPayloadsBase(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IProductParameterCache cache, IInteliChartIcMessageLogger inteliChartIcMessageLogger) : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
    {
        // The cache is the only dependency kept here; the others go straight to the base
        // constructor.
        _cache = cache;
    }

    /// <summary>
    /// Each getter passes its fixed key together with the IcDefaultProductParameterValues table, so
    /// the key text, including its space, must match the stored parameter name.
    /// </summary>
    protected string GetEasyPayAuthenticateAccountCode()
        => _cache.GetStringValue("EasyPay AuthenticateAccountCode", Infrastructure.IcDefaultProductParameterValues.Values);

    protected string GetEasyPayWebWidgetMerchId()
        => _cache.GetStringValue("EasyPay WebWidgetMerchId", Infrastructure.IcDefaultProductParameterValues.Values);

}
