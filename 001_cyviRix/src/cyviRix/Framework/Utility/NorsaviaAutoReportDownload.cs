using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using cyviRix.Framework.Interfaces;
using cyviRix.JobEngine.Jobs;

namespace cyviRix.Framework.Utility
{
    /// <summary>
    /// Scheduled job that pulls pending reports for every active, non-eligibility clearinghouse
    /// whose transmission name contains XmissionNorsavia.
    /// </summary>
    public class NorsaviaAutoReportDownload : JobBase
    {
        public override void StartJob(JobHistory eo, IDBContext dbContext, string sParams)
        {
            // Locking on this instance keeps two overlapping runs of the same job object from
            // downloading the same reports at once.
            lock (this)
            {
                Console.WriteLine("******* Starting Norsavia Report Download Job **********");
                // Get list of norsavia clearinghouses
                var norsaviaClassName = "EDI837Xmitter.XmissionNorsavia, EDI837Xmitter";
                // The transmitter is loaded by name at run time; if the type cannot be resolved or
                // is not IGenericEDITransmission, t is null.
                global::ApplicationServer.Interfaces.IGenericEDITransmission t = global::Framework.Activation.TypeResolver.CreateInstance(norsaviaClassName) as global::ApplicationServer.Interfaces.IGenericEDITransmission;

                var ePartners = GetNorsaviaClearinghouses(dbContext);
                foreach(var clearingHouse in ePartners)
                {
                    t.DownloadReports(dbContext, clearingHouse);
                }
            }
        }

        /// <summary>
        /// Get a list of Norsavia Clearinghouses
        /// </summary>
        private List<Guid> GetNorsaviaClearinghouses(IDBContext dbContext)
        {
            var result = new List<Guid>();
            using (ObjectContext objectContext = dbContext.GetObjectContext("NorsaviaAutoReportDownload.GetNorsaviaClearinghouses", true))
            {
                var norsaviaAqeName = "XmissionNorsavia";
                // The pattern matches the name anywhere in TransmissionAQN, so any clearinghouse
                // whose name contains XmissionNorsavia is included.
                IEntityObjectList<ListClaimClearingHouse> ePartners = new ListClaimClearingHouseFactory(objectContext).Find("TransmissionAQN like {0} and Inactive = 0 and IsEligibility = 0", "%" + norsaviaAqeName + "%");

                foreach (ListClaimClearingHouse e in ePartners)
                {
                    // Only the ids are kept so that the list stays usable after this object
                    // context is disposed.
                    result.Add(e.ClaimClearingHouseUid);
                }

                return result;
            }
        }

        protected static log4net.ILog logger = cyviRix.Framework.Util.Logging.MyLogger;
    }
}
