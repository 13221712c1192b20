/*
 * Reports the outcome of one send: the result type, the payload creation time, the payload text,
 * its contexts and an out-of-date count.
 */
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class InteliChartSendResultDetails
    {
        public SendResponseResultType SendResult { get; set; }

        public TimeSpan PayloadCreationTime;

        /// <summary>
        /// Computed on each read, so it always follows SendResult and has no stored value of its
        /// own.
        /// </summary>
        public bool IsSuccess => SendResult == SendResponseResultType.Success;

        public string SendablePayload { get; set; }

        public IList<PayloadContext> PayloadContexts { get; set; } = new List<PayloadContext>();

        public int OutOfDateCount { get; set; }
    }
}
