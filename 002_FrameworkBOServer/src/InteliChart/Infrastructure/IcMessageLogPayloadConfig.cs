/*
 * Builds the message-log payload settings once from the product parameter cache and hands that
 * object to later callers in the process. GetConfigData returns the stored copy when there is one;
 * otherwise it takes a one-slot semaphore and calls LoadConfig, which reads two bool and four int
 * parameters into a new DTO.
 */
using System.Threading;
using FrameworkBO.Server.Caching;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.Interfaces.Caching;

namespace FrameworkBO.Server.InteliChart.Infrastructure;

public class IcMessageLogPayloadConfig : IIcMessageLogPayloadConfig
{
    /// <summary>
    /// Static, so the first load is shared by all instances and is never refreshed, and parameter
    /// changes made after it are not seen here.
    /// </summary>
    private static MessageLogPayloadConfigDto _messageLogPayloadConfigDto;
    private readonly IProductParameterCache _productParameterCache;
    private static readonly SemaphoreSlim loadGuard = new(1);

    public IcMessageLogPayloadConfig(IProductParameterCache productParameterCache)
    {
        _productParameterCache = productParameterCache;
    }

    public MessageLogPayloadConfigDto GetConfigData()
    {
        if (_messageLogPayloadConfigDto != null)
            return _messageLogPayloadConfigDto;

        // Serialises loads so that two DTO builds never overlap; the finally releases the slot
        // even when a cache read throws, so a failed load does not block later callers.
        loadGuard.Wait();
        try
        {
            LoadConfig();
        }
        finally { loadGuard.Release(); }
        return _messageLogPayloadConfigDto;
    }

    private void LoadConfig()
    {
        _messageLogPayloadConfigDto = new MessageLogPayloadConfigDto()
        {
            IncludeRawSend = _productParameterCache.GetBoolValue("InteliChart.MessageLog.IncludeRawSend"),
            IncludeRawReturn = _productParameterCache.GetBoolValue("InteliChart.MessageLog.IncludeRawReturn"),
            RawSendMaxLength = _productParameterCache.GetIntValue("InteliChart.MessageLog.RawSendMaxLength"),
            RawReturnMaxLength = _productParameterCache.GetIntValue("InteliChart.MessageLog.RawReturnMaxLength"),
            RawSendTrailingMaxLength = _productParameterCache.GetIntValue("InteliChart.MessageLog.RawSendTrailingMaxLength"),
            RawReturnTrailingMaxLength = _productParameterCache.GetIntValue("InteliChart.MessageLog.RawReturnTrailingMaxLength")
        };
    }
} 
