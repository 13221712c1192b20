namespace cyviRix.FrameworkBO.AutomatedValidation.Repository
{
    using cyviRix.Framework;
    using cyviRix.Framework.Interfaces;
    using cyviRix.FrameworkBO.AutomatedValidation.Interfaces;
    using global::Framework.Activation;
    using System;
    using System.Collections.Specialized;
    using System.Linq;

    /// <summary>
    /// Both tasks are created by type name at runtime, so their assemblies must be present at run
    /// time though they are not referenced here.
    /// </summary>
    internal class AutomatedValidationService : IAutomatedValidationService
	{
        #region Global Variables

        /// <summary>
        /// Full type name for non-python supporting Alpha II engine validator.
        /// </summary>
        private const string alphaIIAqn = "cyviRix.FrameworkBO.Util.CodeValidationViaAlphaIIRequester, FrameworkBO";

        /// <summary>
        /// Full type name for Claim scrubbing.
        /// </summary>
        private const string scrubAqn = "EDI837Creator.ScrubSuperbills, EDI837Creator";

        /// <summary>
        /// The automated validation repository.
        /// </summary>
        private IAutomatedValidationRepository _automatedValidationRepository;

        /// <summary>
        /// The result of the validation.
        /// </summary>
        private HybridDictionary _hdResult;
		#endregion Global Variables

		#region Global Properties

		/// <summary>
		/// Gets or sets the automated validation repository.
		/// </summary>
		/// <value>
		/// The automated validation repository.
		/// </value>
		public IAutomatedValidationRepository automatedValidationRepository
		{
			get
			{
				return _automatedValidationRepository;
			}
			set
			{
				_automatedValidationRepository = value;
			}
		}

		/// <summary>
		/// Gets or sets the hd result.
        /// </summary>
        /// <value>
        /// The hd result.
        /// </value>
        public HybridDictionary hdResult
        {
            get
            {
                return _hdResult;
            }
            set
            {
                _hdResult = value;
            }
        }

        #endregion Global Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="AutomatedValidationService"/> class.
        /// </summary>
        /// <param name="validationRepository">The validation repository.</param>
        public AutomatedValidationService(IAutomatedValidationRepository validationRepository)
        {
            automatedValidationRepository = validationRepository;
        }

        /// <summary>
        /// Validate by Alphas the II.
        /// </summary>
        /// <param name="dbCntx">The database CNTX.</param>
        /// <returns>
        /// Always true.
        /// </returns>
        public bool? ValidateAlphaII(IDBContext dbCntx)
        {           
            // Passes the superbill uid array as is, null when Read has not run, and unlike
            // ScrubQueuedClaims adds no method name.
            object[] scrubArgs = new object[] { automatedValidationRepository.SuperbillUids };
			
            IServiceTask task = TypeResolver.CreateInstance<IServiceTask>(AutomatedValidationService.alphaIIAqn);
            var result = task.Start(scrubArgs, new IDBContext[] { dbCntx });

            // A plain string result is turned into a non-error status so hdResultIsError can read
            // both kinds of result the same way; any other non-dictionary result throws on the
            // cast.
            if (result is string)
            {

                this.hdResult = new HybridDictionary();
                hdResult.Add("IsTransmissionError", false);
                hdResult.Add("StatusMessage", (string)result);
            }
            else
            {
                this.hdResult = (HybridDictionary)result;
            }

            return true;

        }   // ValiudateAlphaII()

        /// <summary>
        /// Scrub claims already queued to Claim Scrubbing (ClaimScrubbing) and enqueues the errorred claims (ClaimReview)
        /// </summary>
        /// <param name="dbCntx">The database context.</param>
        /// <returns>Boolean indication of process outcome.</returns>
        public bool? ScrubQueuedClaims(IDBContext dbCntx)
        {
            // Stays false when the task returns null, so an empty result counts as success and
            // hdResult keeps its earlier value.
            bool isTransmitssionError = false;

            try
            {
                IServiceTask task = TypeResolver.CreateInstance<IServiceTask>(AutomatedValidationService.scrubAqn); // see top: do not call directly to avoid a reference to the scrubbing assembly
                object[] scrubArgs = automatedValidationRepository.GetScrubArgs();
                object result = task.Start(scrubArgs, new IDBContext[] { dbCntx });

                if (result != null)
                {
                    // A non-null result that is not a dictionary makes hdr null; the access below
                    // then throws and is caught as a transmission error.
                    var hdr = result as HybridDictionary;

                    string statusMessage = null;

                    if (hdr.Contains("IsTransmissionError"))
                    {
                        isTransmitssionError = (bool)hdr["IsTransmissionError"];
                    }

                    if (hdr.Contains("StatusMessage"))
                    {
                        statusMessage = hdr["StatusMessage"] as string;
                    }


                    this.hdResult = hdr;

                }
            }
            catch (Exception ex)
            {
                // The error is written into any earlier dictionary, so its other entries stay; the
                // method still returns false, and only hdResultIsError reports the error.
                if (this.hdResult == null)
                {
                    this.hdResult = new HybridDictionary();
                }
                this.hdResult["IsTransmissionError"] = true;
                this.hdResult["StatusMessage"] = ex.Message;
            }

            return isTransmitssionError; 
        }

        /// <summary>
        /// Determines whether the hdResult is an error.
        /// </summary>
        /// <param name="hdResult">The hd result.</param>
        /// <param name="statusMessage">The status message.</param>
        /// <returns>
        ///   <c>true</c> if hdResult has an error status; otherwise, <c>false</c>.
        /// </returns>
        public bool hdResultIsError(HybridDictionary hdResult, out string statusMessage)
        {
            statusMessage = "";
            bool hasError = false;

            // No result counts as no error, with an empty message.
            if (hdResult == null)
            {
                return hasError;
            }

            if (hdResult.Contains("IsTransmissionError"))
            {
                // Throws if the stored flag is not a bool.
                hasError = (bool)hdResult["IsTransmissionError"];
            }

            if (hdResult.Contains("StatusMessage"))
            {
                statusMessage = hdResult["StatusMessage"] as string;
            }


            return hasError;
        }
	}
}
