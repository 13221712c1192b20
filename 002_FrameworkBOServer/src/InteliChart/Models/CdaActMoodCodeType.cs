namespace FrameworkBO.Server.InteliChart.Models
{
    public enum CdaActMoodCodeType
    {
        /// <summary>
        /// Codes are used by name, so keep names as they are.
        /// </summary>
        INT = 1, // (Intent)
        ARQ = 2,
        PRMS = 3, // (Promised)
        PRP = 4, // (Proposal)
        RQO = 5,
        GOL = 6 // Goal (use for Goals)
    }
}
