/*
 * Loads hospital round view rows that match a saved external patient filter and returns them
 * sorted by patient name. The filter is looked up by its id in the object context. Its criteria
 * are turned into a dynamic qualifier and an optional row limit, and these drive a single fetch
 * through the same context.
 */
using cyviRix.FrameworkBO.Interfaces.HomeDashboard;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.HomeDashboard.ExternalPatients
{
    public class HdExternalPatientService : IHdExternalPatientService
    {
        #region Public Methods

        public List<ViewHospitalRound> GetExternalPatients(ObjectContext objectContext, Guid externalPatientFilterUid)
        {
            List<ViewHospitalRound> viewHospitalRounds = new List<ViewHospitalRound>();
            // An empty filter id, or an id with no matching ListFilter, yields an empty list
            // rather than null, so callers can enumerate the result without a null check.
            if (externalPatientFilterUid == Guid.Empty)
            {
                return viewHospitalRounds;
            }

            ListFilterFactory listFilterFactory = new ListFilterFactory(objectContext);
            ListFilter listFilter = listFilterFactory.FindObject(externalPatientFilterUid);
            if (listFilter == null)
            {
                return viewHospitalRounds;
            }

            int limitTo;
            // The criteria parser also reports a row limit through the out parameter, alongside
            // the qualifier built from the criteria.
            DynamicQualifier dynamicQualifier = ExternalPatientFilter.GetDynamicQualiferForExternalPatientFilter(listFilter.Criteria, out limitTo);
            FetchSpecification fetchSpecification = new FetchSpecification(Neo.Core.ObjectContext.EntityMapFactory.GetMap(typeof(Prm.BusinessObject.ViewHospitalRound), true));
            fetchSpecification.Qualifier = dynamicQualifier.Qualifer;

            IEntityObjectList<ViewHospitalRound> tempViewHospitalRoundObjectList;

            // A limit of zero or less means no fetch limit. A positive limit is capped at 100, so
            // a filter asking for 250 rows fetches 100.
            if (limitTo > 0)
            {
                limitTo = Math.Min(limitTo, 100);
                fetchSpecification.FetchLimit = limitTo;
            }
            tempViewHospitalRoundObjectList = objectContext.GetObjects<ViewHospitalRound>(fetchSpecification);
            // Sorting runs in memory after the fetch. When a limit applies, the fetch decides
            // which rows are kept, and name order only arranges them.
            tempViewHospitalRoundObjectList.Sort("PatientName", SortDirection.Ascending);

            viewHospitalRounds.AddRange(tempViewHospitalRoundObjectList);

            return viewHospitalRounds;
        }

        #endregion Public Methods
    }
}
