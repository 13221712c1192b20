using System.Collections.Generic;
using cyviRix.FrameworkBO.InteliChart;
using FrameworkBO.Server.InteliChart.Infrastructure;
using Xunit;

namespace FrameworkBO.Tests.Part10
{
    /// <summary>
    /// The portal message log's filter: transmission status and message names become the WHERE clause of the
    /// log query; Either/Both leaves the status unfiltered. Only the client's endpoint asks for the log; nothing here
    /// passes the portal's licence check (asset 540074).
    /// </summary>
    public class PortalMessageLogTests
    {
        [Fact]
        public void TheLogFilterSelectsByTransmissionStatusAndMessageNames()
        {
            var failedSaves = new IcMessageLogSelectionCriteria { TransmissionStatus = TransmissionStatusEnum.FailureOnly, MessageNames = new[] { "SavePerson", "O'Brien" } };
            string where = InteliChartMessageLogSqlGenerator.GetWhereClause(failedSaves, out List<string> declares);

            Assert.Contains("(SuccessfullyTransmitted = 0)", where);
            Assert.Contains("(MessageName = 'SavePerson' OR MessageName = 'O''Brien')", where);
            Assert.Null(declares);

            var any = new IcMessageLogSelectionCriteria { TransmissionStatus = TransmissionStatusEnum.Either };
            Assert.Null(InteliChartMessageLogSqlGenerator.GetTransmissionStatusWhereClause(any));
            Assert.Null(InteliChartMessageLogSqlGenerator.GetWhereClause(any, out _));
            Assert.Equal("(SuccessfullyTransmitted = 1)", InteliChartMessageLogSqlGenerator.GetTransmissionStatusWhereClause(new IcMessageLogSelectionCriteria { TransmissionStatus = TransmissionStatusEnum.SuccessfullyTransmitted }));
        }
    }
}
