/*
 * Decides whether a changed hospital round row belongs in a client's rounds list. The base column
 * filter reads the client's JSON into the values class, and Applies then checks the inactive flag
 * and the site and patient lists. Values built from a saved list filter carry only its id.
 */
using System;
using System.Collections.Generic;
using FrameworkBO.EventDrivenData;

namespace cyviRix.FrameworkBO.EventDrivenData.Filters
{
    /// <summary>The hospital rounds list's criteria: facilities (service sites), patients, and whether inactive rounds show.</summary>
    public class EDDHospitalRoundFilterValues
    {
        public Guid FilterId { get; set; }
        public bool IncludeInactive { get; set; }
        /// <summary>
        /// A null or empty list sets no limit, since InList passes both.
        /// </summary>
        public List<Guid> ServiceSite { get; set; } = new List<Guid>();
        public List<Guid> Patient { get; set; } = new List<Guid>();
    }

    /// <summary>Whether a changed HospitalRound row falls in a client's rounds list.</summary>
    public class EDDHospitalRoundFilter : EDDColumnFilter<EDDHospitalRoundFilterValues>
    {
        public EDDHospitalRoundFilter(string filterJSON) : base(filterJSON)
        {
        }

        protected override bool Applies(EDDChangeEventDetails eventDetails, EDDHospitalRoundFilterValues values)
        {
            // Example: a row whose Inactive column is "1" or "true" fails when IncludeInactive is
            // false, whatever the lists hold. A missing Inactive column counts as active.
            return (values.IncludeInactive || !IsTrue(eventDetails, "Inactive"))
                && InList(eventDetails, "ServiceSiteUid", values.ServiceSite)
                && InList(eventDetails, "PatientUid", values.Patient);
        }

        protected override EDDHospitalRoundFilterValues NewValues(Guid filterId)
        {
            // The lists stay empty and IncludeInactive stays false, so these values pass every
            // active round.
            return new EDDHospitalRoundFilterValues { FilterId = filterId };
        }
    }
}
