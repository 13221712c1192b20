namespace FrameworkBO.Server.InteliChart.Models
{
    // Performer Function Code set - must be one of the following:
    public enum CdaPerformerFunctionCodesType
    {
        /// <summary>
        /// Names are the code values, so never rename them.
        /// </summary>
        AUCG = 1, // Care guard
        AULR = 2, // Liaison 
        AUTM = 3, // Team member 
        AUWA = 4, // Watcher 
        GRDCON = 5, // Care guard consultant 
        POACON = 6, // Power of attorney consultant 
        PRCON = 7, // Participating consultant 
        PROMSK = 8, // Technical volunteer 
        SUBCON = 9, // Consultant 
        AUCOV = 10, // Coverage 
        AUEMROV = 11, // Emergency room overage 
        CLMADJ = 12, // Claim adjudication office 
        ENROLL = 13, // Enrolling provider 
        FFSMGT = 14, // Fee-for-service management 
        MCMGT = 15, // Managed care management 
        PROVMGT = 16, // Management and administration 
        /// <summary>
        /// UMGT is the default when no function is assigned.
        /// </summary>
        UMGT = 17, // Utilization management 			o This is the default performer function code if the function is not assigned. 
        FULINRD = 18, // Full insurance only 
        SELFINRD = 19, // Self-payor 
        PAYORCNTR = 20, // Contributing payor 
        REINS = 21, // Reinsurer 
        RETROCES = 22, // Retrocessionaire 
        SUBCTRT = 23, // Subcontracting company 
        UNDERWRTNG = 24, // Underwriting 
        ADMPHYS = 25, // Admitting physician 
        ANEST = 26, // Anesthesiologist 
        ANRS = 27, // Anesthesia registered nurse 
        ATTPHYS = 28, // Attending physician 
        DISPHYS = 29, // Discharging physician 
        FASST = 30, // First assistant at a surgical operation 
        MDWF = 31, // Midwife 
        NASST = 32, // Nurse's aide 
        PCP = 33, // Primary care provider 
        PRISURG = 34, // Primary surgeon 
        RNDPHYS = 35, // Rounding physician 
        SASST = 36, // Second assistant at a surgical operation 
        SNRS = 37, // Scrub nurse 
        TASST = 38, // Third assistant at a surgical operation
        PP = 39, // Primary performer 
        CP = 40, // Covering performer 
        RP = 41,  // Responsible performer 
        /// <summary>
        /// Fallback when a code matches none above.
        /// </summary>
        NotDefined = 42
    }

}
