namespace FrameworkBO.Util.DiagnosisOne
{
    /// <summary>
    /// Running totals for one evaluation run, filled by each processed response and returned to the
    /// caller.
    /// </summary>
    public class EvaluatePatientResults
    {
        private bool saveRequired;
        private int successful;

        /// <summary>
        /// The overridden SaveRequired should be overridden to check if any successful requests were created
        /// </summary>
        public bool SaveRequired
        {
            // Any positive success count forces a save, even if the flag was cleared afterwards.
            get { return saveRequired || successful > 0; }
            set { saveRequired = value; }
        }

        /// <summary>
        /// Setting a value for Successful will override the SaveRequired flag
        /// </summary>
        public int Successful
        {
            get { return successful; }
            set
            {
                successful = value;
                // Any assignment, including decrementing it, sets the flag, so a run that only
                // reversed a success still saves.
                saveRequired = true;
            }
        }

        public int Unsuccessful { get; set; }

        public string Error { get; set; }
    }
}
