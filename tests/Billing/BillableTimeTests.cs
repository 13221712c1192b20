using System;
using System.IO;
using System.Xml.Linq;
using cyviRix.FrameworkBO.Interfaces;
using FrameworkBO.Host;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    [Collection("Start")]
    public class BillableTimeRecordsTests
    {
        // A service's bill-time entries: an open entry is closed at the visit's default end time (its segment time
        // computed), a visit without entries gets one from its default start and end, and an entry whose end is not
        // after its start is refused.
        [Fact]
        public void OpenEntriesCloseAtTheVisitsDefaultEndAndAnInvalidEntryIsRefused()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var billTime = server.Container.GetInstance<IBillTimeTrackingServer>();
                var visitDate = new DateTime(2026, 6, 1);
                DateTime start = visitDate.AddHours(9), end = visitDate.AddHours(9.75);
                string open = "<BillableTime ApplyDefaultStartEnd='False'><BillTime DisplayOrder='0'><StartTime value='9:00 AM'/>" +
                    "<EndTime value=''/><SegTime value=''/></BillTime></BillableTime>";

                Assert.Equal(1, billTime.FixBillTimeRecords(start, end, visitDate, open, out string closed, true));
                XElement fixedXml = XElement.Parse(closed);
                Assert.Equal("00:45:00", (string)fixedXml.Element("BillTime").Element("SegTime").Attribute("value"));
                Assert.True(billTime.GetApplyDefaultStartEndTime(closed));

                Assert.Equal(1, billTime.FixBillTimeRecords(start, end, visitDate, null, out string made, false));
                Assert.Equal("0:45", (string)XElement.Parse(made).Element("BillTime").Element("SegTime").Attribute("value"));

                string backwards = "<BillableTime><BillTime><StartTime value='10:00 AM'/><EndTime value='9:30 AM'/>" +
                    "<SegTime value=''/></BillTime></BillableTime>";
                Assert.Equal(-1, billTime.FixBillTimeRecords(start, end, visitDate, backwards, out string none, false));
                Assert.Null(none);
            }
        }
    }
}
