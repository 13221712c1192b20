namespace cyviRix.FrameworkBO.AutomatedValidation.Repository
{
	using cyviRix.FrameworkBO.AutomatedValidation.Interfaces;
	using System;
	using System.Linq;
	using System.Xml;
    using System.Xml.Serialization;
    using Neo.Core;

	#region class AutomatedValidationFilterRepository

	/// <summary>
	/// A repository that turns the scheduled job parameters into automated validation service filter data.
	/// </summary>
	internal class AutomatedValidationFilterRepository : IAutomatedValidationFilterRepository
	{
		#region Global Vairables

		/// <summary>
		/// Delimiter characters used on the parameters.
		/// </summary>
		private char[] delimiterChars = { ',', ';', ':', '\t' };

		/// <summary>
		/// Delimiter characters used on the parameters.
		/// </summary>
		private char[] cmdDelimiters = { ' ', '=' };

        /// <summary>
        /// Const list filter type for control superbill. 
        /// </summary>
        private const string _listFilterType = "ControlSuperbillFilter";

		/// <summary>
		/// A string of parameters.
		/// </summary>
		private string _sParams;

		/// <summary>
		/// A object context.
		/// </summary>
		private ObjectContext _objectContext;

		/// <summary>
		/// A job history uid.
		/// </summary>
		private Guid _JobHistoryUid;

		/// <summary>
		/// An instance of AutomatedValidationServiceFilterData.
		/// </summary>
		private IAutomatedValidationServiceFilterData _automatedValidationServiceFilterData;
		#endregion Global Vairables

		#region Global Properties

		/// <summary>
		/// Gets or sets the parmaters string.
		/// </summary>
		/// <value>
		/// The parmaters string.
		/// </value>
		public string sParams
		{
			get
			{
				return _sParams;
			}
			set
			{
				_sParams = value;
			}
		}

		/// <summary>
		/// Gets or sets the object context.
		/// </summary>
		/// <value>
		/// The object context.
		/// </value>
		public ObjectContext avFilterContext
		{
			get
			{
				return _objectContext;
			}
			set
			{
				_objectContext = value;
			}
		}

		/// <summary>
		/// Gets or sets the job history UID.
		/// </summary>
		/// <value>
		/// The job history UID.
		/// </value>
		public Guid JobHistoryUid
		{
			get
			{
				return _JobHistoryUid;
			}
			set
			{
				_JobHistoryUid = value;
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
				// Lazy load: the first read builds the filter data from the current context, job
				// and parameters, so reading this before Initialize returns null and leaves it
				// unset, and the next read tries again.
				if (_automatedValidationServiceFilterData == null)
				{
					_automatedValidationServiceFilterData = GetAutomatedValidationServiceFilterData();
				}
				return _automatedValidationServiceFilterData;
			}
			set
			{
				_automatedValidationServiceFilterData = value;
			}
		}
		#endregion Global Properties

		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AutomatedValidationFilterRepository"/> class.
		/// </summary>
		public AutomatedValidationFilterRepository()
		{
		}
		#endregion Constructors and Destructors

		#region Methods

		/// <summary>
		/// Initializes the specified oc.
		/// </summary>
		/// <param name="oc">The oc.</param>
		/// <param name="jobHistoryUid">The job history UID.</param>
		/// <param name="jobScheduleParams">The job schedule parameters.</param>
		public void  Initialize(ObjectContext oc, Guid jobHistoryUid, string jobScheduleParams)
		{
			avFilterContext = oc;
			JobHistoryUid = jobHistoryUid;
			sParams = jobScheduleParams;

			// Must run after the three assignments above, since the builder returns null while the
			// context is null or the job history uid is empty.
			serviceFilterData = GetAutomatedValidationServiceFilterData(); 

		}

        /// <summary>
        /// Gets the named control superbill filter.
        /// </summary>
        /// <param name="jobScheduleParams">The job schedule parameters.</param>
        /// <returns>
        /// The saved filter ID, or an empty string for control type parameters.
        /// </returns>
        public string GetNamedControlSuperbillFilter(string jobScheduleParams)
        {
	        var strXml = "";
	        // Parameters that start with a Control element (after leading spaces) belong to the
	        // old filter view format and are handled by GetGuidSuperbillControlFilter.
	        if (jobScheduleParams.TrimStart(' ').StartsWith("<Control"))
	        {
				// it's CS type params, not this.
                return strXml;
            }

            // The validator is just passed the ID of the saved filter
            // maybe with extra jobscheduling parms to let us know if it is to be a test validation only. e.g.
            // "<User=<user>>;<ID=<SavedFilterID>>;Insurance=<ClaimInsuranceOrder>;ScrubOnly=false;UnpostedOnly=true;methodname=ValidateSuperBills"
            var filterParms = jobScheduleParams.Split(delimiterChars);
            // Next element is the saved filter ID
            for (int i = 0; i < filterParms.Length; i++)
            {
                // A "filter" token yields the rest of the token with every '=' removed and the
                // ends trimmed, so "Filter= 42" gives "42".
                if (filterParms[i].ToLower().StartsWith("filter"))
                {
                    strXml = string.Join(string.Empty, filterParms[i].Skip(6));
                    strXml = strXml.Replace("=", "");
                    strXml = strXml.Trim();
                    break;
                }
                else if (!filterParms[i].ToLower().StartsWith("insurance"))
                {
                    strXml = filterParms[i];
                    break;
                }
            }
            return strXml;
        }
        /// <summary>
        /// Gets the GUID superbill control filter from jobScheduleParams.
        /// </summary>
        /// <param name="jobScheduleParams">The job schedule parameters.</param>
        /// <returns>Guid for an old CS type schedule filter view.</returns>
        public string GetGuidSuperbillControlFilter(string jobScheduleParams)
        {
	        var strXml = "";
	        // Clean up whitespace before and after, and just check if it's <Control as the first ting
	        if (!jobScheduleParams.TrimStart(' ').StartsWith("<Control"))
	        {
		        return strXml;
            }
            // Load the  parms  
            var doc = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities named in the
            // job parameters.
            doc.XmlResolver = null;
            // The parameters may hold several sibling Control elements, so they are wrapped in one
            // root to form a single well-formed document; malformed XML still throws from LoadXml.
            string xmlObjects = "<root>" + jobScheduleParams + "</root>";
            doc.LoadXml(xmlObjects);
            XmlNode node = doc.SelectSingleNode("/root/Control[@Name='findFilterViewOption']");
            if (node == null)
            {
                return strXml; // nothing to validate??
            }
            // Throws if the matched Control element has no Guid attribute.
            string guid = node.Attributes["Guid"].Value.ToString();
            return guid;
        }

		/// <summary>
		/// Gets the automated validation service filter data.
		/// </summary>
		/// <returns>A new AutomatedValidationServiceFilterData.</returns>
		public IAutomatedValidationServiceFilterData GetAutomatedValidationServiceFilterData()
		{
			if (_automatedValidationServiceFilterData != null)
			{
				return serviceFilterData;
			}

			IAutomatedValidationServiceFilterData svcFilterData = new AutomatedValidationServiceFilterData();

			// The new instance above is dropped here; callers get null instead of empty filter
			// data when the context or job is missing.
			if (avFilterContext == null)
			{
				return null;
			}

			if (JobHistoryUid == System.Guid.Empty)
			{
				return null;
			}


			#region Params Parsed

			// Empty parameters give filter data with no criteria pulled.
			if (!String.IsNullOrEmpty(this.sParams))
			{
                var cmdName = "";

                cmdName = GetNamedControlSuperbillFilter(this.sParams);  // passed 'the scheduled job:=<sParams>
                //  note: empty string (="") returned for other JobSchedulingXml parms format 

				if (String.IsNullOrEmpty(cmdName))
				{
                    // maybe it's form the Find an old superbill filter view 
                    cmdName = GetGuidSuperbillControlFilter(this.sParams);
				}

                svcFilterData.PullAutomatedValidationFilterCriteria(avFilterContext, cmdName);

           }

			#endregion    Params Parsed

			return svcFilterData;
		}  // serviceFilterData 
        
    #endregion Methods
	}
	#endregion class AutomatedValidationFilterRepository 
}
