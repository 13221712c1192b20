using System;
using System.Collections.Generic;
using System.Diagnostics;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.Payloads;

/// <summary>
/// Common send flow for payload classes. Subclasses build the contexts, and the shared service
/// sends them and records review dates.
/// </summary>
public abstract class PayloadsBase
{
    protected readonly IAppServerDbContext _dbContextProvider;
    protected readonly IInteliChartLogger _logger;
    public readonly IPayloadBaseService _payloadBaseService;

    /// <summary>
    /// Passed to every review-date call and to ProcessPayloadContexts. It defaults to true.
    /// </summary>
    public bool RequiresTransactedIdentifier { get; set; } = true;

    protected PayloadsBase(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService,
        IInteliChartLogger logger)
    {
        _dbContextProvider = dbContextProvider;
        _payloadBaseService = payloadBaseService;
        _logger = logger;
    }

    /// <summary>
    /// The concrete class name is used as the payload name when looking up out-of-date queries.
    /// Renaming a subclass changes which query it uses.
    /// </summary>
    public string InstanceId { get { return GetType().Name; } }

    #region Core methods for Sending Payloads, Update ReviewDate for each PayloadContext

    public virtual InteliChartSendResultDetails Send(IcProcessorDto processorDto)
    {
        return SendInternal(processorDto, CreatePayloads);
    }

    public virtual InteliChartSendResultDetails Send(IcProcessorDto processorDto,
        IcCreatePayloadParameters createPayloadParameters)
    {
        return SendInternal(processorDto, dto => CreatePayloads(dto, createPayloadParameters));
    }

    public virtual InteliChartSendResultDetails Send(IcDeleteProcessorDto deleteProcessorDto)
    {
        return SendInternal(deleteProcessorDto, CreatePayloads);
    }

    /// <summary>
    /// Only payload creation is timed. Send time is not part of PayloadCreationTime.
    /// </summary>
    private InteliChartSendResultDetails SendInternal<T>(T processorDto,
        Func<T, InteliChartSendResultDetails> createPayloadsFunc)
    {
        _logger.Instance().DebugFormat("Send Payload START: {0}", InstanceId);
        var stopwatch = Stopwatch.StartNew();
        var srd = createPayloadsFunc(processorDto);
        stopwatch.Stop();
        srd.PayloadCreationTime = stopwatch.Elapsed;
        // May return null when sending is paused. The callback is the virtual
        // PayloadPostSendCallback, which does nothing by default.
        return _payloadBaseService.ProcessPayloadContexts(srd, RequiresTransactedIdentifier,
            PayloadPostSendCallback);
    }

    protected virtual void PayloadPostSendCallback(PayloadContext context)
    {
    }

    private string GetSendablePayloadName<T>(T processorDto)
    {
        if (processorDto is IcProcessorDto dto)
        {
            return dto.SendablePayload;
        }

        if (processorDto is IcDeleteProcessorDto deleteDto)
        {
            return deleteDto.OriginalMessageName;
        }

        throw new ArgumentException("Send Unsupported processor DTO type: " + typeof(T).Name);
    }

    /// <summary>
    /// Sends already-built contexts without any post-send callback.
    /// </summary>
    public InteliChartSendResultDetails ProcessPayloadContexts(InteliChartSendResultDetails sendResultDetails)
    {
        return _payloadBaseService.ProcessPayloadContexts(sendResultDetails, RequiresTransactedIdentifier, null);
    }

    #endregion

    #region Virtual Methods

    /// <summary>
    ///     This implementation should not be used, subclasses should implement this method to create payload to send to
    ///     InteliChart
    /// </summary>
    /// <param name="icProcessorDto"></param>
    /// <returns>PayLoadDetails</returns>
    [Obsolete]
    public virtual InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
    {
        return new InteliChartSendResultDetails
        {
            SendablePayload = icProcessorDto.SendablePayload,
            SendResult = SendResponseResultType.Success
        };
    }

    /// <summary>
    ///     This implementation should not be used, subclasses should implement this method to create payload to send to
    ///     InteliChart
    /// </summary>
    /// <param name="icProcessorDto"></param>
    /// <param name="parameters"></param>
    /// <returns>PayLoadDetails</returns>
    public virtual InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto, string parameters)
    {
        // The string parameters are ignored and the call falls through to the obsolete
        // single-argument overload.
        return CreatePayloads(icProcessorDto);
    }

    /// <summary>
    ///     This implementation should not be used, subclasses should implement this method to create payload to send to
    ///     InteliChart
    /// </summary>
    /// <param name="icProcessorDto"></param>
    /// <param name="createPayloadParameters"></param>
    /// <returns></returns>
    public virtual InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto,
        IcCreatePayloadParameters createPayloadParameters)
    {
        return new InteliChartSendResultDetails
        {
            SendablePayload = icProcessorDto.SendablePayload,
            SendResult = SendResponseResultType.Success
        };
    }

    /// <summary>
    ///     This implementation should not be used, subclasses should implement this method to create payload to send to
    ///     InteliChart
    /// </summary>
    /// <param name="icDeleteProcessorDto"></param>
    /// <returns></returns>
    public virtual InteliChartSendResultDetails CreatePayloads(IcDeleteProcessorDto icDeleteProcessorDto)
    {
        return new InteliChartSendResultDetails
        {
            SendablePayload = icDeleteProcessorDto.OriginalMessageName,
            SendResult = SendResponseResultType.Success
        };
    }

    #endregion

    /// <summary>
    ///     Add or Update LastReviewDateTransacted for PayloadContext, creates a new record ifical Uid + Mss Object
    ///     Id does not exist
    /// </summary>
    /// <param name="payloadContext">The PayloadContext that was sent</param>
    /// <param name="transmittedDateTime">The timestamp of when the payload was sent</param>
    public void UpdateReviewDate(PayloadContext payloadContext, DateTime transmittedDateTime)
    {
        _payloadBaseService.UpdateReviewDate(payloadContext, transmittedDateTime, RequiresTransactedIdentifier);
    }

    /// <summary>
    ///     Only Record LastReviewDateTransacted for PayloadContext, creates a new record if ical Uid + Mss Object Id does not
    ///     exist
    /// </summary>
    /// <param name="payloadContext">The PayloadContext that was sent</param>
    /// <param name="transmittedDateTime">The timestamp of when the payload was sent</param>
    public void RecordReviewDate(PayloadContext payloadContext, DateTime transmittedDateTime)
    {
        _payloadBaseService.RecordReviewDate(payloadContext, transmittedDateTime, RequiresTransactedIdentifier);
    }

    /// <summary>
    ///     Delete the record of iCal Uid + Mss Object Id for PayloadContext
    /// </summary>
    /// <param name="payloadContext">The PayloadContext that was accepted</param>
    public void DeleteReviewDate(PayloadContext payloadContext)
    {
        _payloadBaseService.DeleteReviewDate(payloadContext, RequiresTransactedIdentifier);
    }

    /// <summary>
    ///     Returns the list of records that are out of date for a specific MssCalMessage.
    /// </summary>
    /// <typeparam name="T">Result Set for UOW at that time, matches to the occurrence types list.</typeparam>
    /// <param name="icProcessorDto"></param>
    /// <returns></returns>
    public (List<T>, InteliChartSendResultDetails)
        GetOutOfDateList<T>(IcProcessorDto icProcessorDto)
    {
        List<T> outOfDateCollection =
            _payloadBaseService.GetOutOfDateList<T>(InstanceId);
        var srd = new InteliChartSendResultDetails()
        {
            SendablePayload = icProcessorDto.SendablePayload,
            SendResult = SendResponseResultType.Success
        };
        // On an empty or null result the list returned is null, not empty. The details still
        // report Success with OutOfDateCount left unset.
        if (outOfDateCollection == null || outOfDateCollection.Count == 0)
        {
            return (null, srd);
        }

        srd.OutOfDateCount = outOfDateCollection.Count;
        return (outOfDateCollection, srd);
    }

    /// <summary>
    ///     Returns the list of records that are out of date for the SQL View specified based on payload & last review date
    /// </summary>
    /// <param name="viewName"></param>
    /// <typeparam name="T">Result Set for UOW at that time, matches to the occurrence types list</typeparam>
    /// <returns></returns>
    protected List<T> GetOutOfDateListForView<T>(string viewName)
    {
        return _payloadBaseService.GetOutOfDateListForView<T>(viewName);
    }

    /// <summary>
    ///     Return the list of out of date records only grouping those that are out of date for the specified payload
    ///     message type from out of date view SQL
    /// </summary>
    /// <typeparam name="T">Result Set for UOW at that time, matches to the occurrence types list.</typeparam>
    /// <returns></returns>
    protected List<T> GetOutOfDateListGroupBy<T>()
    {
        return _payloadBaseService.GetOutOfDateListGroupBy<T>(InstanceId);
    }

    /// <summary>
    ///     Returns maximum payload send count limit per job run, configured in DatabaseProperty
    /// </summary>
    /// <returns>Returns maximum payload send count limit per job run.</returns>
    protected int GetMaxPayloadSendLimit()
    {
        return _payloadBaseService.GetMaxPayloadSendLimit();
    }
}
