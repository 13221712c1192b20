namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    /// <summary>
    /// Inactive is zero and therefore the default submission mode.
    /// </summary>
    public enum SubmissionModeEnum
    {
        Inactive, Production, Testing,
        /// <summary>Production that sends the test file data (the demo payer) through the live portal.</summary>
        ProductionTestFileDataLoop,
        NotActive = Inactive,
        Claimtest = Testing
    }
}
