/*
 * Unit-tests the message log's static SQL generator without starting a host. Each Get…WhereClause
 * method turns one field of IcMessageLogSelectionCriteria into a parenthesised condition, or into
 * null when that field sets no filter. GetWhereClause combines the conditions and also reports any
 * declared variables through its out list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using cyviRix.FrameworkBO.InteliChart;
using FrameworkBO.Server.InteliChart.Infrastructure;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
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
            // The apostrophe in the second name exercises quoting: it must come out doubled in the
            // SQL literal.
            var failedSaves = new IcMessageLogSelectionCriteria { TransmissionStatus = TransmissionStatusEnum.FailureOnly, MessageNames = new[] { "SavePerson", "O'Brien" } };
            string where = InteliChartMessageLogSqlGenerator.GetWhereClause(failedSaves, out List<string> declares);

            Assert.Contains("(SuccessfullyTransmitted = 0)", where);
            Assert.Contains("(MessageName = 'SavePerson' OR MessageName = 'O''Brien')", where);
            // Plain literal conditions need no declared variables, so declares stays null.
            Assert.Null(declares);

            var any = new IcMessageLogSelectionCriteria { TransmissionStatus = TransmissionStatusEnum.Either };
            Assert.Null(InteliChartMessageLogSqlGenerator.GetTransmissionStatusWhereClause(any));
            // Either, with no names or dates, leaves nothing to filter, so the whole clause is
            // null rather than an empty string.
            Assert.Null(InteliChartMessageLogSqlGenerator.GetWhereClause(any, out _));
            Assert.Equal("(SuccessfullyTransmitted = 1)", InteliChartMessageLogSqlGenerator.GetTransmissionStatusWhereClause(new IcMessageLogSelectionCriteria { TransmissionStatus = TransmissionStatusEnum.SuccessfullyTransmitted }));
        }

        [Fact]
        public void TheDateFilterKeepsEnglishMonthNamesUnderAnotherCulture()
        {
            // The thread culture is switched so that any culture-dependent month name would show
            // up. The finally block restores it so later code on this thread is unaffected.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                var march = new IcMessageLogSelectionCriteria { SentMinimumDateTime = new DateTime(2024, 3, 5, 14, 30, 0), SentMaximumDateTime = new DateTime(2024, 3, 6) };
                // The month is the English three-letter abbreviation and the time is 24-hour with
                // seconds, whatever the thread culture.
                Assert.Equal("(SentDateTime >= '2024-Mar-05 14:30:00')", InteliChartMessageLogSqlGenerator.GetMinimumSentDateTimeWhereClause(march));
                Assert.Equal("(SentDateTime <= '2024-Mar-06 00:00:00')", InteliChartMessageLogSqlGenerator.GetMaximumSentDateTimeWhereClause(march));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
