/*
 * Looks up a patient's incomplete visits in three ways: the newest one, a short list of recent
 * ones, and a check for visits tied to an appointment. The queries are built from DynamicQualifier
 * conditions joined with AND and sorted newest VisitDate first.
 */
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using Neo.Core.Qualifiers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.FND
{
    public class FndService : IFndService
    {
        /// <inheritdoc/>
        public Visit GetDefaultVisit(ObjectContext objectContext, Guid patientId)
        {
            var vFactory = new VisitFactory(objectContext);
            var fetchSpec = new FetchSpecification<Visit>(objectContext);
            var dq = new DynamicQualifier();
            dq.AppendCondition(nameof(Visit.PatientUid), patientId);
            dq.AppendCondition(nameof(Visit.IsCompleted), false);

            fetchSpec.Qualifier = dq.Qualifer;
            fetchSpec.AddSortOrdering(nameof(Visit.VisitDate), SortDirection.DESC);
            // With the descending sort, a fetch limit of 1 picks only the latest incomplete visit.
            fetchSpec.FetchLimit = 1;

            return fetchSpec.GetObject();
        }

        /// <inheritdoc/>
        public IEntityObjectList<Visit> GetRecentIncompleteVisits(ObjectContext objectContext, Guid patientId, List<Guid> restrictedVisitUids, bool within24Hours, int limit, Guid? appointmentId, DateTime dateTime)
        {
            FetchSpecification<Visit> fs;
            // Incomplete visits for the given appointment are returned at once. The date, type,
            // exclusion and limit filters below don't apply to them. The method falls through only
            // when nothing matches.
            if (appointmentId.HasValue && appointmentId != Guid.Empty)
            {
                var visits = new VisitFactory(objectContext).Find("PatientUid = {0} AND AppointmentUid = {1} And IsCompleted = {2} ", patientId, appointmentId, false);
                if (visits != null && visits.Count > 0)
                {
                    return visits;
                }
            }

            objectContext.UnMarkAsLoaded(typeof(Visit));

            var dq = new DynamicQualifier();
            dq.AppendCondition(nameof(Visit.PatientUid), patientId);
            dq.AppendCondition(nameof(Visit.IsCompleted), false);

            //this will pound the select * from Visit where Visit.VisitDate <= {dateTime}
            dq.AppendCondition(nameof(Visit.VisitDate), DynamicQualifier.ComparisonType.LessThanOrEqual, dateTime);

            //this will pound the select * from Visit where Visit.VisitDate >= {24 hours before dateTime}
            if (within24Hours)
            {
                // For example, a dateTime of 10:00 gives a window from 10:00 the previous day to
                // 10:00 on that day, both ends included.
                dq.AppendCondition(nameof(Visit.VisitDate), DynamicQualifier.ComparisonType.GreaterThanOrEqual, dateTime.AddDays(-1));
            }

            // Only visits with a null VisitTypeUid qualify.
            dq.AppendCondition(nameof(Visit.VisitTypeUid), null);

            if (restrictedVisitUids != null && restrictedVisitUids.Count > 0)
            {
                // Each restricted uid adds a NotEqual condition inside an AND group, which
                // excludes every listed visit.
                dq.BeginGroupCondition(DynamicQualifier.ConjunctorType.And);
                restrictedVisitUids.ForEach(uid =>
                {
                    dq.AppendCondition(nameof(Visit.VisitUid), DynamicQualifier.ComparisonType.NotEqual, uid);
                });
                dq.EndGroupCondition();
            }

            fs = new FetchSpecification<Visit>(objectContext);
            fs.Qualifier = dq.Qualifer;
            fs.AddSortOrdering(nameof(Visit.VisitDate), SortDirection.DESC);
            // The count is capped at 5: a limit of 8 becomes 5, and a limit of 3 stays 3.
            fs.FetchLimit = limit > 5 ? 5 : limit;//MAX limit is 5

            return fs.GetObjects();
        }

        /// <inheritdoc/>
        public bool CheckForVisitsAttachedToAppointments(ObjectContext objectContext, Guid patientId, Guid appointmentId)
        {
            // This ignores IsCompleted, so completed visits on the appointment also make the
            // result true.
            var visits = new VisitFactory(objectContext).Find("PatientUid = {0} AND AppointmentUid = {1}", patientId, appointmentId);
            if (visits != null && visits.Count > 0)
            {
                return true;
            }
            return false;
        }
    }
}
