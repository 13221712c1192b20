namespace cyviRix.FrameworkBO.AutomatedValidation.Repository
{
    using System;
    using System.Linq;
    using cyviRix.Framework;
    using cyviRix.Framework.Interfaces;
    using cyviRix.Framework.Util;
    using cyviRix.Prm.BusinessObject;
    using Neo.Core;
	using Neo.Core.Qualifiers;
	using cyviRix.FrameworkBO.AutomatedValidation.Interfaces;

	/// <summary>
    /// A repository of methods that supports the feature for ValidateSuperBills 
    /// </summary>
    public class AutomatedValidationRepository : IAutomatedValidationRepository
    {
        #region Global Variables
        /// <summary>
        /// Stays null until Read completes, which GetScrubArgs relies on to return null.
        /// </summary>
        private Guid[] _superbillUids;
        /// <summary>
        /// A dbCntx of type IDBContext.
        /// </summary>
        private cyviRix.Framework.Interfaces.IDBContext _dbCntx;

        /// <summary>
        /// A serviceFilterData of type IAutomatedValidationServiceFilterData.
        /// </summary>
        private IAutomatedValidationServiceFilterData _serviceFilterData;

        #endregion Global Variables
        #region Global Properties
        public cyviRix.Framework.Interfaces.IDBContext dbCntx
        {
            get
            {
                return _dbCntx;
            }
            set { _dbCntx = value; }
        }
        /// <summary>
        /// Gets the list of Superbill Guids to process on behalf of the job
        /// </summary>
        /// <viewable>read</viewable>
        public Guid[] SuperbillUids
        {
            get
            {
                return _superbillUids;
            }
            private set
            {
                _superbillUids = value;
            }
        }
        /// <summary>
        /// Gets or sets the service filter data.
        /// </summary>
        /// <value>
        /// The service filter data.
        /// </value>
        public IAutomatedValidationServiceFilterData serviceFilterData
        {
            get
            {
                return _serviceFilterData;
            }
            set
            {
                _serviceFilterData = value;
            }
        }
        #endregion Global Properties

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AutomatedValidationRepository"/> class.
        /// </summary>
        /// <param name="svcFilterData">The SVC filter data.</param>
        public AutomatedValidationRepository(IAutomatedValidationServiceFilterData svcFilterData)
		{
            serviceFilterData = svcFilterData;
        }
        #endregion Constructors and Destructors

        #region Methods

        #region Initializers
        public void Initialize(Framework.Interfaces.IDBContext jobDbCntx)
        {
            this.dbCntx = jobDbCntx;

        }
        /// <summary>
        /// Gets the database contexts.
        /// </summary>
        /// <returns></returns>
        public cyviRix.Framework.Interfaces.IDBContext[] GetDBContexts()
		{

			// Always a one-element array, even when no context has been set.
			return new cyviRix.Framework.Interfaces.IDBContext[1] { this.dbCntx };
		}
        #endregion Initializers 
        /// <summary>
        /// Gets the superbill uids found by Read.
        /// </summary>
        /// <returns></returns>
        public Guid[] GetSuperbillUids()  
        {
            return this.SuperbillUids;
        }

        /// <summary>
        /// Gets the superbill guids.
        /// </summary>
        /// <param name="vsbsl">The VSBSL.</param>
        /// <returns></returns>
        public Guid[] GetSuperbillUids(IEntityObjectList<ViewSuperbillScrub> vsbsl)
        {
            // Keeps duplicates and the order of the fetched list.
            var Suids = vsbsl.Select(l => l.SuperbillUid).ToArray();
            return Suids;
        }

        /// <summary>
        /// Reads the superbills matching the service filter data.
        /// </summary>
        /// <returns>bool</returns>
        public bool Read()
        {
	        // Returns false without touching SuperbillUids, so any earlier result stays in place.
	        if (dbCntx == null)
	        {
		        return false;
	        }

	        #region cyviRix.Engine.PerformAIR
	        using (ObjectContext oc = dbCntx.GetObjectContext("AutomationValidationRepository Read", true))
	        {
		        #region Variables Used

		        Guid[]   SuperbillStatusUids   = serviceFilterData.GetSuperbillStatusUids();
		        Int32[]  ClaimInsurance        = serviceFilterData.GetClaimInsurance();
		        Guid[]   ServiceSites          = serviceFilterData.GetServiceSiteUids();
		        Guid[]   FinancialCenters      = serviceFilterData.GetFinancialCenterUids();

		        Guid[]   ClaimingProviders     = serviceFilterData.GetBillingProviderUids();
		        Guid[]   RenderingProviders    = serviceFilterData.GetRenderingProviderUids();
		        Guid[]   Patients              = serviceFilterData.GetPatientUids();
		        Guid[]   ResponsibleParty      = serviceFilterData.GetResponsiblePartyUids();

		        Guid[]   Batches               = serviceFilterData.GetBatchUids();
		        // Runs its own query in a separate context before this query is built; null when
		        // there are no batches, so the batch condition is then skipped.
		        Guid[]   SuperbillsInBatch     = GetSuperbillsInBatches(Batches);
		        Guid[]   FollowUpBy            = serviceFilterData.GetLastFollowUpModifiedByUids();

		        Boolean? Unposted              = serviceFilterData.GetPosted();
		        Boolean? CCConsentOnly         = serviceFilterData.GetCCConsentOnly();
		        Guid[]   ServiceDateTimespans  = serviceFilterData.GetServiceDateTimespanUids();
		        Guid[]   PostingDateTimespans  = serviceFilterData.GetPostingDateTimespanUids();
		        String   superbillId           = serviceFilterData.GetSuperbillID();
		        #endregion Variables Used
		        #region Build & Execute Query

		        ViewSuperbillScrubFactory vspsfISD = new ViewSuperbillScrubFactory(oc);
		        FetchSpecification          fs     = new FetchSpecification(vspsfISD.EntityMap);
		        DynamicQualifier            q      = new DynamicQualifier();

		        // A null array from the filter data means no condition on that column; an empty
		        // array is passed on to the In condition as it stands.
		        if (SuperbillStatusUids != null)
		        {   // If not defined, we don't care about the SuperbillStatus
			        q.AppendInCondition("SuperbillStatusUid", SuperbillStatusUids);
		        }
		        if (!string.IsNullOrEmpty(superbillId))
		        {
			        // Partial match on the external ID.
			        q.AppendConditionLike("ExternalID", superbillId, true, true);
		        }
		        if (ClaimInsurance != null)
		        {   // if not defined, we don't care about the Insurance Coverage Order.
			        q.AppendInCondition("InsuranceOrder", ClaimInsurance);
		        }
		        if (ServiceSites != null)
		        {   // if not defined, we don't care about the ServiceSite.
			        q.AppendInCondition("ServiceSiteUid", ServiceSites);
		        }
		        if (FinancialCenters != null)
		        {   // if not defined, we don't care about the FinancialCenter.
			        q.AppendInCondition("FinancialCenterUid", FinancialCenters);
		        }
		        if (ClaimingProviders != null)
		        {   // if not defined, we don't care about the ClaimingProvider.
			        q.AppendInCondition("ClaimingProviderUid", ClaimingProviders);
		        }
		        if (RenderingProviders != null)
		        {   // if not defined, we don't care about the RenderingProvider.
			        q.AppendInCondition("RenderingProviderUid", RenderingProviders);
		        }
		        if (Patients != null)
		        {   // if not defined, we don't care about the Patient.
			        q.AppendInCondition("PatientUid", Patients);
		        }
		        if (ResponsibleParty != null)
		        {   // if not defined, we don't care about the ResponsibleParty.
			        q.AppendInCondition("AccountResponsiblePartyUid", ResponsibleParty);
		        }
		        if (SuperbillsInBatch != null)
		        {   // If no batch defined, we don't care about batches.
			        q.AppendInCondition("SuperbillUid", SuperbillsInBatch);
		        }

		        if (Unposted.HasValue)
		        {
                    // Unposted false adds nothing, so it matches the same superbills as no
                    // setting; only true limits the result to superbills with no posting dates.
                    if (Unposted == true)
			        {   // Back to string - as ObjectFactory does NOT Translate EntityObject.PropertyNames.MaxPostingDate, etc.
				        q.AppendPredicate("MaxPostingDate = null AND MinPostingDate = null");
			        }
                }
                if (FollowUpBy != null)
                {   // if not defined, we don't care about follow up date.
                    q.AppendInCondition("LastFollowUpModifiedByUid", FollowUpBy);
                }
                if (CCConsentOnly.HasValue)
		        {
                    // Only true limits the result to rows with an authorization amount; false and
                    // null add nothing.
                    if (CCConsentOnly == true)
			        {   // Back to string - as ObjectFactory does NOT Translate EntityObject.PropertyNames.MaxPostingDate, etc.
				        q.AppendPredicate("ArpTotalAuthorizationAmount != null");
			        }
		        }

		        #region Boundary Values
		        if (ServiceDateTimespans != null)
		        {
			        // Only the first uid of the timespan array is read; it names a saved timespan
			        // whose start and end come from GetTimespanDateRange. An empty array throws
			        // here, and an empty uid gives null and skips the range.
			        Tuple<DateTime, DateTime> serviceDateRange = GetTimespanDateRange(ServiceDateTimespans[(int)dateRangeItem.startDate], oc);
			        if (serviceDateRange != null)
			        {   // This means we know the start and end dates, so we can fetch properly
				        q.AppendCondition("ServiceDateStart", DynamicQualifier.ComparisonType.GreaterThanOrEqualTo, serviceDateRange.Item1);
				        // Both bounds are inclusive.
				        q.AppendCondition("ServiceDateStart", DynamicQualifier.ComparisonType.LessThanOrEqualTo, serviceDateRange.Item2);
			        }
		        }
		        if (PostingDateTimespans != null)
		        {
			        Tuple<DateTime, DateTime> postingDateRange = GetTimespanDateRange(PostingDateTimespans[(int)dateRangeItem.startDate], oc);
			        if (postingDateRange != null)
			        {   // This means we know the start and end dates, so we can fetch properly
				        // Because Max and Min could easily be different (ie, payments posted between dates, and disbursements posted beyond those dates - essentially, outside the range. ;)
				        q.AppendCondition("MinPostingDate", DynamicQualifier.ComparisonType.GreaterThanOrEqualTo, postingDateRange.Item1);
				        q.AppendCondition("MinPostingDate", DynamicQualifier.ComparisonType.LessThanOrEqualTo, postingDateRange.Item2);

				        q.AppendCondition("MaxPostingDate", DynamicQualifier.ComparisonType.GreaterThanOrEqualTo, postingDateRange.Item1);
				        q.AppendCondition("MaxPostingDate", DynamicQualifier.ComparisonType.LessThanOrEqualTo, postingDateRange.Item2);
			        }

		        }
		        #endregion Boundary Values

		        fs.Qualifier  = q.Qualifer;
		        // The row limit comes from the filter data, so superbills beyond it are not picked
		        // up in this run.
		        fs.FetchLimit = serviceFilterData.maxItems;

		        IEntityObjectList<ViewSuperbillScrub> vsbsl = vspsfISD.Find(fs);  // based on selected batchIds
		        this.SuperbillUids = GetSuperbillUids(vsbsl);

		        #endregion Build & Execute Query
	        } // oc
	        #endregion cyviRix.Engine.PerformAIR
	        return true;

        }   // Read()


        /// <summary>
        /// Gets the scrub args.
        /// </summary>
        /// <returns></returns>
        public object[] GetScrubArgs()
        {
	        if (this.SuperbillUids == null)
	        {
		        return null;
	        }

	        // The second element names the service method the scrubbing task is to run.
	        var scrubArgs = new object[] { this.SuperbillUids, SystemGuid.Scrub_Superbills }; // method name used in args - by service consoles maybe to eventually support many custom methods

            return scrubArgs;
        }
        /// <summary>
        /// Gets the timespan date range.
        /// </summary>
        /// <param name="timeSpan">A timespan.</param>
        /// <param name="context">An object context (optional parameter)</param>
        /// <returns>A tuple of DateTime formatted for range queries.</returns>
        public Tuple<DateTime, DateTime> GetTimespanDateRange(Guid timeSpan, ObjectContext context = null)
        {
            // An empty uid means no range, and callers then add no date condition.
            if (timeSpan == Guid.Empty)
            {
                return null;
            }

			if (context == null)
			{
				// With no context given, a short-lived context is opened and disposed here; a
				// caller's context is used as it stands and never disposed.
				using (ObjectContext oc = dbCntx.GetObjectContext("AutomationValidationRepository GetTimespanDateRange", true))
				{
					var tsf = new ListTimespanFactory(oc);
					var tspn = tsf.FindObject(timeSpan);
					// The saved timespan XML is resolved to start and end dates; a missing
					// timespan makes tspn null and throws.
					var tsc = new TimespanCalculator(tspn.DataXml);
					Tuple<DateTime, DateTime> d = new Tuple<DateTime, DateTime>(Convert.ToDateTime(tsc.StartDate), Convert.ToDateTime(tsc.EndDate));
					return d;
				}
			}
			else
			{
				var tsf = new ListTimespanFactory(context);
				var tspn = tsf.FindObject(timeSpan);
				var tsc = new TimespanCalculator(tspn.DataXml);
				Tuple<DateTime, DateTime> d = new Tuple<DateTime, DateTime>(Convert.ToDateTime(tsc.StartDate), Convert.ToDateTime(tsc.EndDate));
				return d;
			}
        }

        /// <summary>
        /// Index into the timespan uid arrays; only startDate is used.
        /// </summary>
        private enum dateRangeItem { startDate = 0, endDate = 1 };  // refers to the element of timeStanRange Array Item1, Item2


        /// <summary>
        /// Gets the superbills in batches.
        /// </summary>
        /// <param name="Batches">The batches.</param>
        /// <returns></returns>
        public Guid[] GetSuperbillsInBatches(Guid[] Batches)
        {
	        if (Batches == null || Batches.Length == 0)
	        {
		        return null;
	        }

	        using (ObjectContext oc = dbCntx.GetObjectContext("AutomationValidationRepository GetSuperbillsInBatches", true))
	        {
		        #region build query
		        var q = new DynamicQualifier();
		        q.AppendInCondition("ArBatchUid", Batches);
		        // Only debit superbill ledger entries that carry a superbill uid count; other
		        // entry types and credits are left out.
		        q.AppendInCondition("EntryType", new object[] { (int)ledgerEntryTypes.Superbill } );
		        q.AppendCondition("IsCredit", DynamicQualifier.ComparisonType.EqualTo, false);
		        q.AppendCondition("SuperbillUid", DynamicQualifier.ComparisonType.NotEqualTo, null);
		        #endregion build query
		        #region execute query
		        var arvl = new AR_ViewLedgerExtendedFactory(oc);
		        var fs   = new FetchSpecification(arvl.EntityMap);

		        fs.Qualifier = q.Qualifer;
		        // Ledger rows are capped at 2000 before Distinct, so large batches can drop
		        // superbills, and the result may hold fewer than 2000 uids.
		        fs.FetchLimit = 2000;
		        var x = arvl.Find(fs);
		        var sbList = x.Select(sb => sb.SuperbillUid).Distinct().ToArray();
		        #endregion execute query

		        return sbList;
	        }

        }

        #endregion Methods
    }
}
