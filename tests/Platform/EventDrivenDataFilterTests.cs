/*
 * Builds EDDVisitNoteFilter objects from a saved list filter's Criteria XML and feeds them Visit
 * change events made of column name/value pairs. The first test checks the date range and the
 * provider list, then rebuilds the filter from its serialised values. The second test checks the
 * completed-visit option on its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using cyviRix.FrameworkBO.EventDrivenData.Filters;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.EventDrivenData;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Platform
{
    /// <summary>
    /// The visit-note filter of a data event: a saved list filter's date range and providers decide whether a
    /// changed visit row reaches the API client, both from the stored filter and from its JSON form.
    /// </summary>
    [Collection("Start")]
    public class EventDrivenDataFilterTests
    {
        [Fact]
        public void ChangedVisitPassesOnlyInsideTheSavedDateRangeAndForTheListedProviders()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                Guid providerA = Guid.NewGuid(), providerB = Guid.NewGuid();
                var context = new ObjectContext();
                var visit = new VisitFactory(context).CreateObject();
                var filter = new ListFilterFactory(context).CreateObject();
                // Criteria is a run of Control elements. The timespan control holds the start and
                // end dates, the radio control switches the provider list on, and findProvider
                // holds both provider uids joined by a semicolon.
                filter.Criteria = "<Control Name='_timespanDate' StartDate='2024-03-01' EndDate='2024-03-31' />" +
                    "<Control Name='radioProviderList' Value='True' />" +
                    "<Control Name='findProvider' Guid='" + providerA + ";" + providerB + "' />";
                context.SaveChanges();

                // The filter is read by FilterUid through a new context, so it works from the
                // saved Criteria; the second Guid is random.
                var visitNoteFilter = new EDDVisitNoteFilter(new ObjectContext(), filter.FilterUid, Guid.NewGuid());
                // applies builds a Visit change carrying the saved visit's uid, a date string and
                // a provider, and asks whether the filter lets it through.
                Func<string, Guid, bool> applies = (date, provider) => visitNoteFilter.IsDataEventApplyToFilter(
                    new EDDChangeEventDetails("Visit", new List<EDDEntityDetail>
                    {
                        new EDDEntityDetail("VisitUid", visit.VisitUid.ToString()),
                        new EDDEntityDetail("VisitDate", date),
                        new EDDEntityDetail("ProviderUid", provider.ToString())
                    }), new ObjectContext());

                // The semicolon-joined Guid attribute is split into the two providers, in their
                // saved order.
                Assert.Equal(new[] { providerA, providerB }, visitNoteFilter.GetFilterValues().Provider);
                // The date is inside the range and the provider is listed, so the change passes.
                Assert.True(applies("2024-03-15 09:30:00", providerB));
                // The date falls a day before the range starts, so the change is rejected even
                // though the provider is listed.
                Assert.False(applies("2024-02-28 09:30:00", providerB));
                // Midnight on the day after the range ends is already outside the range.
                Assert.False(applies("2024-04-01 00:00:00", providerA));
                // The date is inside the range but the provider is not listed, so the change is
                // rejected.
                Assert.False(applies("2024-03-15 09:30:00", Guid.NewGuid()));

                // The filter values are serialised to JSON and used to build a second filter,
                // whose end date must equal the saved one.
                var fromJson = new EDDVisitNoteFilter(Newtonsoft.Json.JsonConvert.SerializeObject(visitNoteFilter.GetFilterValues()));
                Assert.Equal(new DateTime(2024, 3, 31), fromJson.GetFilterValues().VisitEndDate);
                // With no filter values and no event details, the filter does not apply.
                Assert.False(new EDDVisitNoteFilter("").IsDataEventApplyToFilter(new EDDChangeEventDetails("Visit", new List<EDDEntityDetail>())));
            }
        }

        /// <summary>
        /// Only the completed-visit radio is set, so an IsCompleted of "True" passes and "False"
        /// does not; no date or provider control takes part.
        /// </summary>
        [Fact]
        public void AFilterOnCompletedVisitsPassesACompletedVisitRow()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var visit = new VisitFactory(context).CreateObject();
                var filter = new ListFilterFactory(context).CreateObject();
                filter.Criteria = "<Control Name='radioVisitComplete' Value='True' />";
                context.SaveChanges();

                var visitNoteFilter = new EDDVisitNoteFilter(new ObjectContext(), filter.FilterUid, Guid.NewGuid());
                Func<string, bool> applies = completed => visitNoteFilter.IsDataEventApplyToFilter(
                    new EDDChangeEventDetails("Visit", new List<EDDEntityDetail>
                    {
                        new EDDEntityDetail("VisitUid", visit.VisitUid.ToString()),
                        new EDDEntityDetail("IsCompleted", completed)
                    }), new ObjectContext());

                Assert.True(applies("True"));
                Assert.False(applies("False"));
            }
        }
    }
}
