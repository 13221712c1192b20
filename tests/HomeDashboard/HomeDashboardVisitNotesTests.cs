/*
 * Checks the visit notes tile served by IHdVisitNotesService from the composition root's
 * container. The Note helper adds ViewVisitFilter rows with a site, a visit type, a completed flag
 * and a date. A saved filter's Criteria picks the site and the incomplete state, and its Columns
 * and Sort XML can set the order. GetVisitNotes takes a context, a separate uid and the filter's
 * uid, and returns a result whose Result holds the notes.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.HomeDashboard;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.HomeDashboard
{
    /// <summary>
    /// The home dashboard's visit notes tile through the start's container: the saved visit filter picks the standard
    /// notes of its service site that are still incomplete, newest visit first; an unknown filter lists none.
    /// </summary>
    [Collection("Start")]
    public class HomeDashboardVisitNotesTests
    {
        [Fact]
        public void TileListsTheFiltersIncompleteStandardNotesNewestFirst()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                Guid clinic = Guid.NewGuid();
                // Only this note and the next one match the filter: same site, standard type, not
                // completed.
                Guid older = Note(context, clinic, "Standard", false, new DateTime(2024, 3, 1));
                Guid newer = Note(context, clinic, "Standard", false, new DateTime(2024, 4, 1));
                // This note is completed, so the incomplete filter leaves it out.
                Note(context, clinic, "Standard", true, new DateTime(2024, 5, 1));
                // This note has a type other than Standard, so it is left out.
                Note(context, clinic, "Strike Out", false, new DateTime(2024, 5, 2));
                // This note is at another service site, so it is left out.
                Note(context, Guid.NewGuid(), "Standard", false, new DateTime(2024, 5, 3));
                var filter = new ListFilterFactory(context).CreateObject();
                // radioVisitIncomplete with Value true keeps only notes that are not completed.
                filter.Criteria = "<Control Name='findServiceSite' Guid='" + clinic + "' /><Control Name='radioVisitIncomplete' Value='true' />";
                context.SaveChanges();

                var tile = scope.GetService<IHdVisitNotesService>();
                // The second argument is a new random uid, and the filter's uid comes third.
                var notes = tile.GetVisitNotes(new ObjectContext(), Guid.NewGuid(), filter.FilterUid).Result.ToList();

                // Newer comes before older, so with no sort in the filter the newest visit is
                // listed first.
                Assert.Equal(new[] { newer, older }, notes.Select(n => n.VisitId));
                // Notes that are not completed are reported with the status "Incomplete".
                Assert.All(notes, n => Assert.Equal("Incomplete", n.VisitStatus));
                // A filter uid with no row gives an empty result.
                Assert.Empty(tile.GetVisitNotes(new ObjectContext(), Guid.NewGuid(), Guid.NewGuid()).Result);
            }
        }

        [Fact]
        public void TileSortsByTheFilterColumnTheSortNamesByCaption()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                Guid clinic = Guid.NewGuid();
                Guid newer = Note(context, clinic, "Standard", false, new DateTime(2024, 4, 1));
                // Older is created after newer, so the ascending order checked below cannot come
                // from insert order.
                Guid older = Note(context, clinic, "Standard", false, new DateTime(2024, 3, 1));
                var filter = new ListFilterFactory(context).CreateObject();
                filter.Criteria = "<Control Name='findServiceSite' Guid='" + clinic + "' />";
                filter.Columns = "<Columns><Column name='VisitDate' caption='Visit Date' /></Columns>";
                // The sort names a column Date, which is not among the filter's columns. Its
                // caption "Visit Date" matches the VisitDate column's caption, so the sort is
                // applied to VisitDate, ascending.
                filter.Sort = "<Sort><Column name='Date' caption='Visit Date' ascending='true' /></Sort>";
                context.SaveChanges();

                var notes = scope.GetService<IHdVisitNotesService>().GetVisitNotes(new ObjectContext(), Guid.NewGuid(), filter.FilterUid).Result.ToList();

                // Older is listed first: the ascending sort from the filter replaced the default
                // newest-first order.
                Assert.Equal(new[] { older, newer }, notes.Select(n => n.VisitId));
            }
        }

        /// <summary>
        /// Adds one visit row to the given context without saving it and returns its new VisitUid.
        /// The caller saves the rows together.
        /// </summary>
        static Guid Note(ObjectContext context, Guid serviceSite, string type, bool completed, DateTime date)
        {
            var note = context.CreateObject<ViewVisitFilter>();
            note.VisitUid = Guid.NewGuid();
            note.ServiceSiteUid = serviceSite;
            note.VisitTypeName = type;
            note.IsCompleted = completed;
            note.VisitDate = date;
            return note.VisitUid;
        }
    }
}
