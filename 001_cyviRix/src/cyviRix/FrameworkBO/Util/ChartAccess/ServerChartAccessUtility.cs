/*
 * Serves as the server-side chart-access utility. It supplies the data hooks of the
 * ChartAccessUtility base class by delegating to ChartAccessUtilities with the current user's id
 * and a database context. It also answers broken-glass questions from two uid lists it owns. The
 * same two lists are passed to every load call, so the loads and the
 * HasCurrentUserAlreadyBrokenGlass overrides work from one set of uids for the life of the
 * instance.
 */
namespace cyviRix.FrameworkBO.Util.ChartAccess
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using AppService.Core.Services.Users;
    using cyviRix.Framework.Interfaces;
    using cyviRix.FrameworkBO.Interfaces;
    using Neo.Core;

    public class ServerChartAccessUtility : ChartAccessUtility, IChartAccessUtility, IChartAccessUtilities
    {
        public ServerChartAccessUtility(ChartAccessUtilities chartAccessUtilities, ICurrentUserContext currentUserContext, IAppServerDbContext appServerDbContext)
        {
            _chartAccessUtilities = chartAccessUtilities;
            _currentUserContext = currentUserContext;
            _appServerDbContext = appServerDbContext;
            // Both lists start empty, so until something adds to them each broken-glass check
            // returns false.
            brokenGlassPatientUids = new List<Guid>();
            brokenGlassVisitUids = new List<Guid>();
        }

        protected override RestrictedPatientList GetOnlyRestrictedObservationOrderUids(List<Guid> patientUids)
        {
            // The user id is read at call time rather than stored, so each load uses whoever the
            // current user context holds at that moment.
            var currentUserUid = _currentUserContext.CurrentUser.UserId;
            var dbContext = _appServerDbContext.DBContext;
            var results = _chartAccessUtilities.LoadOnlyRestrictedObsservationOrderUids( dbContext, currentUserUid, patientUids, brokenGlassPatientUids, brokenGlassVisitUids );
            return results;
        }

        protected override RestrictedPatientList GetOnlyRestrictedPatientAndVisitUids(List<Guid> patientUids)
        {
            var currentUserUid = _currentUserContext.CurrentUser.UserId;
            var dbContext = _appServerDbContext.DBContext;
            var results = _chartAccessUtilities.LoadOnlyRestrictedPatientAndVisitUids( dbContext, currentUserUid, patientUids, brokenGlassPatientUids, brokenGlassVisitUids );
            return results;
        }

        protected override RestrictedPatientList GetRestrictedUidLists(List<Guid> patientUids)
        {
            // Unlike the other two hooks, this one opens its own ObjectContext, labelled with the
            // method name, and disposes it when the using block exits, after the result list has
            // been built.
            using (ObjectContext objectContext = _appServerDbContext.GetDefaultObjectContext("ServerChartAccessUtility.GetRestrictedUidLists"))
            {
                var currentUserUid = _currentUserContext.CurrentUser.UserId;
                var results = _chartAccessUtilities.LoadRestrictedUidLists(objectContext, currentUserUid, patientUids, brokenGlassPatientUids, brokenGlassVisitUids);
                return results;
            }
        }

        protected override bool HasCurrentUserAlreadyBrokenGlassForThisPatientChart(Guid patientUid)
        {
            // List.Contains performs a linear search over the uids held by this instance.
            return brokenGlassPatientUids.Contains(patientUid);
        }

        protected override bool HasCurrentUserAlreadyBrokenGlassForThisVisit(Guid visitUid)
        {
            return brokenGlassVisitUids.Contains(visitUid);
        }

        private readonly ChartAccessUtilities _chartAccessUtilities;
        private readonly ICurrentUserContext _currentUserContext;
        private readonly IAppServerDbContext _appServerDbContext;
        private readonly List<Guid> brokenGlassPatientUids;
        private readonly List<Guid> brokenGlassVisitUids;
    }
}
