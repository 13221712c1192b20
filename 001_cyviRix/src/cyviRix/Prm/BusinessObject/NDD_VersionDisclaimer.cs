using System;
using System.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// The drug database's version and copyright lines, with the warning shown once its data is older than the
    /// practice allows, and the disclaimer added to every report that has findings.
    /// </summary>
    public class NDD_VersionDisclaimer
    {
        public const string Disclaimer = "The drug screening results come from the drug database and do not replace the prescriber's clinical judgment.";

        public string VersionInformation { get; set; }
        public string Copyright { get; set; }
        public DateTime? IssueDate { get; set; }
        /// <summary>Days past the allowed age of the data; null while the data is current.</summary>
        public int? NumberOfDaysExpired { get; set; }
        public bool WarnWhenExpired { get; set; }

        public string ExpirationWarning
        {
            get
            {
                return NumberOfDaysExpired.HasValue && WarnWhenExpired
                    ? "WARNING: The drug database expired " + NumberOfDaysExpired.Value + " day(s) ago; its screening may be incomplete."
                    : string.Empty;
            }
        }

        /// <summary>The database's version row; expired when its issue date is more than allowedDays old.</summary>
        public static NDD_VersionDisclaimer GetVersion(ObjectContext objectContext, int allowedDays, bool warnWhenExpired)
        {
            var version = DataAccessLayer.DrugScreening.Fetch<NDD_VersionDisclaimer>(objectContext, "NDD_VersionDisclaimer").FirstOrDefault();
            if (version != null && version.IssueDate.HasValue)
            {
                int days = (int)(DateTime.Today - version.IssueDate.Value.Date).TotalDays - allowedDays;
                version.NumberOfDaysExpired = days > 0 ? days : (int?)null;
                version.WarnWhenExpired = warnWhenExpired;
            }
            return version;
        }
    }
}
