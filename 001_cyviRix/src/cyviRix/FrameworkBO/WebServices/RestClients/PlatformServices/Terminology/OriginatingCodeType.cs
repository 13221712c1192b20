namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.Terminology
{
    /// <summary>
    ///  The qicds problem search supports several terminologies that will be used to map the source code into an imodulus concept id.
    ///  
    ///  Where:
    ///  
    ///  ICD9 - is the qicds code value converted to an ICD9 value
    ///  DC - diagnosis concept.
    ///  ICD10 - is the qicds code value converted to an ICD10 code.
    ///  
    /// </summary>
    public enum OriginatingCodeType
    {
        /// <summary>
        /// source code is defined as an ICD9 diagnosis code
        /// </summary>
        ICD9 = 1,

        /// <summary>
        /// source code is defined as a diagnosis_concept code.
        /// </summary>
        DiagnosisConcept = 2,

        /// <summary>
        /// source code is defined as an ICD10 code.
        /// </summary>
        ICD10 = 3
    }
}
