/*
 * Repository over SaveChartUpdateActionDetails entries. GetQueue reads the entries, and the update
 * methods record an outcome for one entry, keyed by its Guid.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IMessageQueueRepository
    {
        List<SaveChartUpdateActionDetails> GetQueue();
        void PurgeMessageQueue();
        void UpdateMessageQueueSuccess(Guid icMessageQueueUid, string httpStatusCode = "200", string sendResponseResultType = "Success");
        /// <summary>
        /// The HTTP status and the result are passed as strings rather than as
        /// SendResponseResultType, and increaseCount defaults to true.
        /// </summary>
        void UpdateMessageQueueFailure(Guid icMessageQueueUid, string httpStatusCode, string sendResponseResultType, string error, bool increaseCount = true);
    }
}
