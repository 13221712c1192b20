using System;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.PatientMarketing
{
    /// <summary>
    /// The BatchProcess.IntermediateXml of a patient marketing batch: its send parameters, the query that
    /// chose the patients and the user sending.
    /// </summary>
    public class PatientMarketingBatchIntermediateXml
    {
        public PatientMarketingSendParameters SendParameters { get; set; }
        public string CreationQuery { get; set; }
        public Guid SendingPrmUserUid { get; set; }
    }
}
