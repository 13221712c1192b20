/*
 * Data access for the IcMessageQueue rows processed by the portal message job. GetQueue loads rows
 * that are not yet sent and still under the retry limit, and maps each one to
 * SaveChartUpdateActionDetails. The two update methods record one send outcome on a single row.
 * PurgeMessageQueue runs the IcMessageLogTruncate command with a day count. Each method opens and
 * disposes its own object context.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Frameworks.Core.Mappers;
using FrameworkBO.Server.InteliChart.Infrastructure;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Database;
using Neo.Extensions;

namespace FrameworkBO.Server.InteliChart.Queue;

public class MessageQueueRepository : Interfaces.IMessageQueueRepository
{
    private readonly IAppServerDbContext _appServerDbContext;
    private readonly IAutoTypeMapper<IcMessageQueue, SaveChartUpdateActionDetails> _messageQueueMapper;

    /// <summary>
    /// Rows are fetched while SentCount &lt;= 2. A row that keeps failing with counted attempts is
    /// picked up at counts 0, 1 and 2, and is dropped once it reaches 3.
    /// </summary>
    private const int MaxSendCount = 2;
    private const int MessageLogRetentionDays = 90;

    public MessageQueueRepository(IAppServerDbContext appServerDbContext,
        IAutoTypeMapper<IcMessageQueue, SaveChartUpdateActionDetails> messageQueueMapper)
    {
        _appServerDbContext = appServerDbContext;
        _messageQueueMapper = messageQueueMapper;
    }

    public List<SaveChartUpdateActionDetails> GetQueue()
    {
        using var context = _appServerDbContext.GetDefaultObjectContext(TraceLocationService.TraceLocation());
        var specification = new FetchSpecification<IcMessageQueue>
        {
            Qualifier = Qualifier.Format("IsSent = {0} and SentCount <= {1}", 0, MaxSendCount),
        };

        // ToList materializes the mapped results before the using statement disposes the context.
        return context.GetObjects<IcMessageQueue>(specification).Select(x => _messageQueueMapper.Map(x)).ToList();
    }

    public void PurgeMessageQueue()
    {
        using var context = _appServerDbContext.GetDefaultObjectContext("MessageQueueRepository.PurgeMessageLog");
        var deleteDays = MessageLogRetentionDays;
        var command = new DbObjectContextCommand("IcMessageLogTruncate");
        command.AddParameter("@DeleteDays", deleteDays);
        context.ExecuteNonQuery(command);
        context.SaveChanges();
    }

    public void UpdateMessageQueueSuccess(Guid icMessageQueueUid, string httpStatusCode = "200", string sendResponseResultType = "Success")
    {
        using var context = _appServerDbContext.GetDefaultObjectContext("MessageQueueRepository.UpdateMessageQueueSuccess");
        var messageQueue = context.GetObject<IcMessageQueue>(icMessageQueueUid);
        messageQueue.IsSent = true;
        messageQueue.SentDate = DateTime.Now;
        // A success also counts as an attempt, although IsSent = true already removes the row from
        // GetQueue.
        messageQueue.SentCount++;
        messageQueue.HttpStatusCode = httpStatusCode;
        messageQueue.SendResponseResultType = sendResponseResultType;
        context.SaveChanges();
    }

    public void UpdateMessageQueueFailure(Guid icMessageQueueUid, string httpStatusCode, string sendResponseResultType, string error, bool increaseCount = true)
    {
        using var context = _appServerDbContext.GetDefaultObjectContext("MessageQueueRepository.UpdateMessageQueueFailure");
        var messageQueue = context.GetObject<IcMessageQueue>(icMessageQueueUid);
        messageQueue.IsSent = false;
        messageQueue.SentDate = DateTime.Now;
        messageQueue.HttpStatusCode = httpStatusCode;
        messageQueue.SendResponseResultType = sendResponseResultType;
        messageQueue.Error = error;

        // Passing false records the outcome without spending an attempt, so the row stays under
        // MaxSendCount and remains eligible for GetQueue.
        if (increaseCount)
        {
            messageQueue.SentCount++;
        }

        context.SaveChanges();
    }
}
