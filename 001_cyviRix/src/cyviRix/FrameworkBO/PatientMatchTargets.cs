using System.Collections.Generic;

namespace cyviRix.FrameworkBO
{
    public class PatientMatchTargets
    {
        //collection of the key value pairs that will be used to find a patient
        public Dictionary<string, string> KeyValuePairs = new Dictionary<string, string>();


        /// <summary>
        /// Constructor that takes a set of incoming key value pair to initilize object
        /// </summary>
        /// <param name="incomingValues"></param>

        public PatientMatchTargets(Dictionary<string, string> incomingValues)
        {
            // The caller's dictionary is kept by reference, not copied, so later changes on either
            // side are seen by both; passing null leaves no dictionary.
            KeyValuePairs = incomingValues;
        }

        /// <summary>
        /// Starts with an empty dictionary that callers fill in.
        /// </summary>
        public PatientMatchTargets()
        {
        }
    }
}
